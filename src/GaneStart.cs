/*
 * Runs startup as a chain of coroutines. Start sets up the agent's exception handling and then
 * begins StartLogo, which shows the logo. StartInit follows: it waits for the managers, shows the
 * Loading and start screens, and waits for resources. It then closes Loading and loads DataPool's
 * configuration, which is what makes bLoadOk true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GaneStart : MonoBehaviour {

    // Use this for initialization
    void Start () {        
        BuglyAgent.ConfigDebugMode(true);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Other platforms, including the editor, get no app id here.
            BuglyAgent.InitWithAppId("YOUR_BUGLY_IOS_APP_ID");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            BuglyAgent.InitWithAppId("YOUR_BUGLY_ANDROID_APP_ID");
        }
        BuglyAgent.EnableExceptionHandler();

        
        StartCoroutine(StartLogo());
    }

    IEnumerator StartInit()
    {
        // yield return 1 waits one frame, so this polls each frame until all four managers report
        // InitSucceed.
        while (!IsAllInit())
        {
            yield return 1;
        }

        //加载loading界面
        ShowLoading();

        //加载StartUI界面【等待资源加载完成】
        ShowStartUI();

        // The Loading screen stays up at least 2 seconds, and longer if resources are still
        // loading.
        yield return new WaitForSeconds(2.0f);
        while (!bResLoadEnd())
        {
            yield return 1;
        }

        // Configuration is loaded only after resources are ready, since DataPool reads its XML
        // through ResManager.
        UnitySingleton<UIManager>.Instance.CloseUI("Loading");
        //初始化数据表格
        UnitySingleton<DataPool>.Instance.LoadAllConfig();
    }

    void ShowLoading()
    {
        GameObject Prefab = Resources.Load("Loading") as GameObject;

        if (Prefab == null)
        {
            Debug.LogError("Loading界面加载失败");
            return;
        }
        // The local transform is reset after parenting, so the copy sits at the root's origin with
        // unit scale, whatever its prefab values.
        Prefab = Instantiate(Prefab);

        Prefab.transform.SetParent(UnitySingleton<UIManager>.Instance.GetRoot());
        Prefab.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        Prefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        Prefab.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));

        UIWindow loading = Prefab.GetComponent<UIWindow>();
        loading.Init("Loading");
        UnitySingleton<UIManager>.Instance.ShowUI(loading);
    }

    void ShowStartUI()
    {
        GameObject Prefab = Resources.Load("StarUI") as GameObject;

        if (Prefab == null)
        {
            Debug.LogError("开始游戏界面加载失败");
            return;
        }
        Prefab = Instantiate(Prefab);

        Prefab.transform.SetParent(UnitySingleton<UIManager>.Instance.GetRoot(),false);
        Prefab.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        Prefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        Prefab.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));

        UIWindow startUI = Prefab.GetComponent<UIWindow>();
        startUI.Init("StarUI");
        UnitySingleton<UIManager>.Instance.ShowUI(startUI); 
    }

    private bool IsAllInit()
    {
        return UnitySingleton<ResManager>.Instance.InitSucceed && UnitySingleton<UIManager>.Instance.InitSucceed
            && UnitySingleton<TaskManager>.Instance.InitSucceed && UnitySingleton<DataPool>.Instance.InitSucceed;
    }

    private bool bResLoadEnd()
    {
        return UnitySingleton<ResManager>.Instance.isLoadAllRes();
    }

    IEnumerator StartLogo()
    {
        GameObject ModelRoot = GameObject.Find("ModelUI");
        if (ModelRoot != null)
        {
            // Without a "ModelUI" object or a "logoaAni" child, the logo is skipped and
            // initialisation starts at once.
            Transform Logo = ModelRoot.transform.Find("logoaAni");
            if (Logo != null)
            {
                Animator logAni = Logo.GetComponent<Animator>();
                Logo.gameObject.SetActive(true);
                if (logAni != null)
                {                    
                    logAni.Play("logoAni");
                    // The logo shows for 2.5 seconds when it has an Animator and for 2 seconds
                    // otherwise.
                    yield return new WaitForSeconds(0.5f);
                }
                yield return new WaitForSeconds(2.0f);                
                Logo.gameObject.SetActive(false);
            }
        }
        StartCoroutine(StartInit());
    }
}
