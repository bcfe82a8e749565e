// Stand-in for the Unity engine: builds a GameObject hierarchy from a .prefab view (plain XML), as Unity loads a prefab.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class ViewLoader
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        /// <summary>The view as an asset: not live until it is instantiated.</summary>
        internal static GameObject Load(string file)
        {
            return Build(XDocument.Load(file).Root, null);
        }

        static GameObject Build(XElement e, Transform parent)
        {
            GameObject go = new GameObject((string)e.Attribute("name") ?? "GameObject", true, false);
            go.m_ActiveSelf = (string)e.Attribute("active") != "false";
            string pos = (string)e.Attribute("pos");
            if (pos != null) go.transform.m_LocalPosition = (Vector3)Parse(pos, typeof(Vector3));
            if (parent != null)
            {
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            foreach (XElement child in e.Elements())
            {
                if (child.Name.LocalName == "GameObject")
                {
                    Build(child, go.transform);
                    continue;
                }
                Type type = FindType(child.Name.LocalName);
                if (type == null)
                {
                    Debug.LogError("View component type not found: " + child.Name.LocalName);
                    continue;
                }
                // An element whose component type is already on the object configures that
                // component again instead of adding a second one, whereas a Unity prefab can carry
                // several components of one type.
                Component c = go.m_Components.Find(x => x.GetType() == type) ?? go.AddComponent(type);
                foreach (XAttribute a in child.Attributes()) SetMember(c, a.Name.LocalName, a.Value);
            }
            return go;
        }

        static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type found)) return found;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException) { continue; }
                foreach (Type t in types)
                {
                    if (found == null && t.Name == name && typeof(Component).IsAssignableFrom(t)) found = t;
                }
            }
            s_Types[name] = found;
            return found;
        }

        static void SetMember(Component c, string member, string value)
        {
            // Values are set on public fields and public properties by reflection, whereas Unity's
            // serializer also fills private fields marked SerializeField but never properties.
            FieldInfo f = c.GetType().GetField(member, BindingFlags.Public | BindingFlags.Instance);
            PropertyInfo p = f == null ? c.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance) : null;
            Type type = f != null ? f.FieldType : p?.PropertyType;
            if (type == null)
            {
                Debug.LogError("View member not found: " + c.GetType().Name + "." + member);
                return;
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                UnityEventBase ev = (UnityEventBase)(f != null ? f.GetValue(c) : p.GetValue(c));
                ev.SetPersistentCalls(c, value);
                return;
            }
            object v = Parse(value, type);
            if (f != null) f.SetValue(c, v);
            else p.SetValue(c, v);
        }

        /// <summary>int, float, bool, string, enum, "x,y" / "x,y,z" vectors and "x,y x,y ..." point lists.</summary>
        internal static object Parse(string s, Type type)
        {
            if (type == typeof(string)) return s;
            if (type == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(s, CultureInfo.InvariantCulture);
            if (type == typeof(bool)) return bool.Parse(s);
            if (type.IsEnum) return Enum.Parse(type, s);
            if (type == typeof(Vector2) || type == typeof(Vector3))
            {
                string[] n = s.Split(',');
                float x = float.Parse(n[0], CultureInfo.InvariantCulture);
                float y = float.Parse(n[1], CultureInfo.InvariantCulture);
                float z = n.Length > 2 ? float.Parse(n[2], CultureInfo.InvariantCulture) : 0f;
                return type == typeof(Vector2) ? (object)new Vector2(x, y) : new Vector3(x, y, z);
            }
            if (type == typeof(Vector2[]))
            {
                string[] points = s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                Vector2[] list = new Vector2[points.Length];
                for (int i = 0; i < points.Length; i++) list[i] = (Vector2)Parse(points[i], typeof(Vector2));
                return list;
            }
            throw new NotSupportedException("View value of type " + type.Name);
        }
    }
}
