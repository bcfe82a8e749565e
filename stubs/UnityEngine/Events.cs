// Stand-in for the Unity engine: UnityEvents with runtime listeners and the persistent calls a view wires up.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>Method names (with an optional argument) resolved, when invoked, on the owner or an ancestor.</summary>
        internal readonly List<(string method, string arg)> m_Persistent = new List<(string, string)>();
        internal Component m_Owner;

        internal void SetPersistentCalls(Component owner, string spec)
        {
            m_Owner = owner;
            m_Persistent.Clear();
            foreach (string call in spec.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                int open = call.IndexOf('(');
                if (open < 0) m_Persistent.Add((call, null));
                else m_Persistent.Add((call.Substring(0, open), call.Substring(open + 1, call.Length - open - 2)));
            }
        }

        internal UnityEventBase CopyFor(Component owner)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.m_Persistent.AddRange(m_Persistent);
            copy.m_Owner = owner;
            return copy;
        }

        protected void InvokePersistent(bool hasValue, object value)
        {
            foreach ((string method, string arg) in m_Persistent)
            {
                if (!Call(method, arg, hasValue, value)) Debug.LogError("No handler " + method + " for the event on " + m_Owner.name);
            }
        }

        /// <summary>
        /// Unlike Unity, which stores a target object with each persistent call, the handler is
        /// found by name at invoke time. The search walks from the owner up through its ancestors.
        /// Only the first component with a public method of that name taking zero or one parameter
        /// is called. When an argument or value is supplied, a one-parameter overload wins.
        /// </summary>
        bool Call(string method, string arg, bool hasValue, object value)
        {
            for (Transform t = m_Owner.transform; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.m_Components.ToArray())
                {
                    MethodInfo best = null;
                    foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                    {
                        int n = m.GetParameters().Length;
                        if (m.Name != method || n > 1) continue;
                        if (best == null || (n == 1) == (arg != null || hasValue)) best = m;
                    }
                    if (best == null) continue;
                    ParameterInfo[] ps = best.GetParameters();
                    object[] args = new object[ps.Length];
                    if (ps.Length == 1)
                    {
                        Type pt = ps[0].ParameterType;
                        if (arg != null) args[0] = UnityEngine.ViewLoader.Parse(arg, pt);
                        else if (hasValue && pt.IsInstanceOfType(value)) args[0] = value;
                        else args[0] = pt.IsValueType ? Activator.CreateInstance(pt) : null;
                    }
                    try
                    {
                        best.Invoke(c, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogError(e.InnerException.ToString());
                    }
                    return true;
                }
            }
            return false;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Listeners.Add(call); }

        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }

        public void RemoveAllListeners() { m_Listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent(false, null);
            foreach (UnityAction a in m_Listeners.ToArray()) a();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }

        public void RemoveAllListeners() { m_Listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(true, arg0);
            foreach (UnityAction<T0> a in m_Listeners.ToArray()) a(arg0);
        }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Imported by the game and never called: the namespace needs a type.</summary>
    public static class Assert
    {
    }
}
