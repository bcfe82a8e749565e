using UnityEngine;

/// <summary>
/// One live component of type T: Instance finds it, or makes a GameObject named after T and adds it.
/// A manager (IManager) runs its Init in Awake, and InitSucceed keeps the result.
/// </summary>
public class UnitySingleton<T> : MonoBehaviour where T : Component
{
    private static T s_Instance;

    public bool InitSucceed { get; private set; }

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
                if (s_Instance == null)
                {
                    new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return s_Instance;
        }
    }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = this as T;
        }
        IManager manager = this as IManager;
        if (manager != null)
        {
            InitSucceed = manager.Init();
        }
    }
}
