// Stand-in for the Unity engine: the player loop behind the objects (life cycle, coroutines, copies, destruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> s_Live = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int s_Frame;

        internal static void Register(GameObject go) { s_Live.Add(go); }

        internal static GameObject[] LiveObjects() { return s_Live.ToArray(); }

        /// <summary>Destroys every live object and stops every coroutine: a fresh start.</summary>
        internal static void Reset()
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
            }
            s_Live.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            UI.Graphic.s_Dirty.Clear();
            s_Frame = 0;
        }

        static MethodInfo FindMessage(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            s_Methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a life-cycle message the way Unity does: an exception is logged and the loop goes on.</summary>
        internal static void Send(Component c, string message)
        {
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }

        internal static void Activate(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            if (!c.m_Destroyed) Send(c, "OnEnable");
        }

        /// <summary>Sends Awake/OnEnable or OnDisable to each object under go whose activeInHierarchy changed.</summary>
        internal static void RefreshActive(GameObject go)
        {
            if (go == null) return;
            if (go.m_Live)
            {
                bool now = go.activeInHierarchy;
                if (now != go.m_WasActive)
                {
                    go.m_WasActive = now;
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (now) Activate(c);
                        else if (c.m_Awoken) Send(c, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) RefreshActive(child.gameObject);
        }

        static bool Runs(Component c)
        {
            return !c.m_Destroyed && c.m_Awoken && c.m_GameObject.m_Live && c.m_GameObject.activeInHierarchy;
        }

        /// <summary>One frame: Start where due, FixedUpdate, Update, coroutines, the UI rebuild, then the destroys of the frame.</summary>
        internal static void Step()
        {
            s_Frame++;
            Time.s_Time += Time.s_DeltaTime;
            List<Component> comps = new List<Component>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.m_Destroyed && go.activeInHierarchy) comps.AddRange(go.m_Components);
            }
            foreach (Component c in comps)
            {
                if (!c.m_Started && Runs(c))
                {
                    c.m_Started = true;
                    Send(c, "Start");
                }
            }
            foreach (Component c in comps)
            {
                // FixedUpdate runs exactly once per frame here, between Start and Update, whereas
                // Unity runs it on its own fixed timestep, so a Unity frame may see it zero, one
                // or several times.
                if (c.m_Started && Runs(c)) Send(c, "FixedUpdate");
            }
            foreach (Component c in comps)
            {
                if (c.m_Started && Runs(c)) Send(c, "Update");
            }
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                // Only destruction ends a coroutine in this stub; Unity also stops a behaviour's
                // coroutines when its GameObject is deactivated, while here they keep running on
                // an inactive object.
                if (co.m_Owner.m_Destroyed) co.m_Done = true;
                else if (Ready(co)) Advance(co);
            }
            s_Coroutines.RemoveAll(co => co.m_Done);
            UI.Graphic.RebuildDirty();
            Input.s_Down.Clear();
            Object[] doomed = s_DestroyQueue.ToArray();
            s_DestroyQueue.Clear();
            foreach (Object o in doomed) DestroyNow(o);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == owner && ReferenceEquals(co.m_Routine, routine)) co.m_Done = true;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.m_Wait is WaitForSeconds) return Time.s_Time >= co.m_ResumeTime - 1e-4f;
            if (co.m_Wait is Coroutine inner) return inner.m_Done;
            // Any yield value other than WaitForSeconds or a Coroutine, null included, waits
            // exactly one frame here; Unity resumes WaitForEndOfFrame later in the same frame.
            return s_Frame > co.m_YieldFrame;
        }

        static void Advance(Coroutine co)
        {
            try
            {
                if (!co.m_Routine.MoveNext())
                {
                    co.m_Done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                co.m_Done = true;
                return;
            }
            co.m_Wait = co.m_Routine.Current;
            co.m_YieldFrame = s_Frame;
            if (co.m_Wait is WaitForSeconds w) co.m_ResumeTime = Time.s_Time + w.m_Seconds;
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj && !s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is Transform t)
            {
                // Destroying a Transform here destroys its whole GameObject; Unity refuses to
                // destroy a Transform and logs an error instead.
                obj = t.gameObject;
            }
            if (obj is GameObject go)
            {
                if (go.m_Live && go.m_WasActive)
                {
                    go.m_ActiveSelf = false;
                    RefreshActive(go);
                }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                // No OnDestroy message is ever sent here, neither for a GameObject and its
                // children nor for a lone component below; Unity calls OnDestroy on each awoken
                // component it destroys.
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c.m_Awoken && c.m_GameObject.m_Live && c.m_GameObject.activeInHierarchy) Send(c, "OnDisable");
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            s_Live.Remove(go);
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            foreach (Transform child in go.transform.m_Children.ToArray()) MarkDestroyed(child.gameObject);
        }

        /// <summary>
        /// Copies a whole hierarchy as Unity's Instantiate does: names, active flags, transforms, components with
        /// their field values, references into the original pointing into the copy, events copied not shared.
        /// </summary>
        internal static Object Instantiate(Object original)
        {
            GameObject src = original is Component comp ? comp.gameObject : original as GameObject;
            if (src == null) throw new ArgumentException("Instantiate takes a GameObject or a Component");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject root = CloneObject(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            root.transform.m_LocalPosition = src.transform.position;
            root.transform.m_LocalRotation = src.transform.rotation;
            root.transform.m_LocalScale = src.transform.lossyScale;
            foreach ((Component from, Component to) in pairs) CopyFields(from, to, map);
            MakeLive(root);
            RefreshActive(root);
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform, false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            Transform t = go.transform;
            t.m_LocalPosition = src.transform.m_LocalPosition;
            t.m_LocalRotation = src.transform.m_LocalRotation;
            t.m_LocalScale = src.transform.m_LocalScale;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            foreach (Component c in src.m_Components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.m_Children) CloneObject(child.gameObject, t, map, pairs);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields of game types are copied only when public; Unity also copies private
                    // fields marked SerializeField, which clones here keep at their constructor
                    // values.
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || (!engineType && !f.IsPublic)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map, to));
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map, Component owner)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (value is UnityEventBase e) return e.CopyFor(owner);
            if (value is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, owner), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map, owner));
                return copy;
            }
            // Any other object, such as an instance of a serializable class or a dictionary, is
            // passed on as the same reference, so clone and original share it; Unity gives the
            // clone its own copy of a serializable class and does not copy dictionaries.
            return value;
        }

        static void MakeLive(GameObject go)
        {
            go.m_Live = true;
            go.m_WasActive = false;
            Register(go);
            foreach (Transform child in go.transform.m_Children) MakeLive(child.gameObject);
        }
    }
}
