// Stand-in for the Unity engine: the small host driver that runs frames, feeds pointer and key input and describes the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Every message logged through Debug.LogError since the last Reset.</summary>
        public static readonly List<string> Errors = new List<string>();

        public static bool QuitRequested { get { return Application.s_Quit; } }

        public static void Configure(string dataPath, string persistentDataPath)
        {
            Application.dataPath = Path.GetFullPath(dataPath);
            Application.persistentDataPath = Path.GetFullPath(persistentDataPath);
        }

        /// <summary>Starts afresh: destroys every object, resets time, input, platform and the asset cache.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Time.s_Time = 0f;
            Input.s_Down.Clear();
            Application.s_Quit = false;
            Application.platform = RuntimePlatform.WindowsPlayer;
            Resources.Clear();
            Errors.Clear();
        }

        public static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }

        public static void Frame() { Engine.Step(); }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.s_DeltaTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Engine.Step();
        }

        /// <summary>The key reads as pressed during the next frame.</summary>
        public static void Key(KeyCode key) { Input.s_Down.Add(key); }

        /// <summary>An active live object by name or by the end of its path ("a/b").</summary>
        public static GameObject Find(string path)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                string full = PathOf(go);
                if (go.name == path || full == path || full.EndsWith("/" + path)) return go;
            }
            return null;
        }

        static string PathOf(GameObject go)
        {
            Transform p = go.transform.m_Parent;
            return p == null ? go.name : PathOf(p.gameObject) + "/" + go.name;
        }

        static T Handler<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.m_Parent)
            {
                T h = t.gameObject.GetComponent<T>();
                if (h != null) return h;
            }
            return null;
        }

        static PointerEventData Pointer(GameObject go, Vector2? point, Vector2 delta)
        {
            Vector3 at = go.transform.position;
            Vector2 pos = point ?? new Vector2(at.x + Screen.width / 2f, at.y + Screen.height / 2f);
            return new PointerEventData { position = pos, delta = delta, clickTime = Time.time };
        }

        /// <summary>Clicks an object; with a screen point, a Graphic that refuses the point lets the click pass.</summary>
        public static bool Click(string path, Vector2? point = null)
        {
            GameObject go = Find(path);
            if (go == null) return false;
            if (point.HasValue)
            {
                Image image = go.GetComponent<Image>();
                // A refused point ends the click here and the method reports false; Unity's
                // raycaster would instead hand the click to the next graphic under that point.
                if (image != null && !image.IsRaycastLocationValid(point.Value, Camera.main)) return false;
            }
            PointerEventData e = Pointer(go, point, new Vector2(0, 0));
            Handler<IPointerDownHandler>(go)?.OnPointerDown(e);
            Handler<IPointerUpHandler>(go)?.OnPointerUp(e);
            Handler<IPointerClickHandler>(go)?.OnPointerClick(e);
            return true;
        }

        /// <summary>Holds the pointer down on an object for the given time, running frames meanwhile.</summary>
        public static bool Press(string path, float seconds)
        {
            GameObject go = Find(path);
            if (go == null) return false;
            PointerEventData e = Pointer(go, null, new Vector2(0, 0));
            Handler<IPointerDownHandler>(go)?.OnPointerDown(e);
            Run(seconds);
            // Only down and up are sent, with frames in between; Unity also sends OnPointerClick
            // when a press is released over the same object, however long it was held.
            Handler<IPointerUpHandler>(go)?.OnPointerUp(e);
            return true;
        }

        /// <summary>One drag gesture: begin, a single move by (dx, dy) ending at the point, end.</summary>
        public static bool Drag(string path, float dx, float dy, Vector2? point = null)
        {
            GameObject go = Find(path);
            if (go == null) return false;
            PointerEventData e = Pointer(go, point, new Vector2(dx, dy));
            // No pointer down or up surrounds the gesture and no drag threshold is checked, so all
            // three drag calls always run; Unity's event system sends a press first and begins a
            // drag only once the pointer has moved far enough.
            Handler<IBeginDragHandler>(go)?.OnBeginDrag(e);
            Handler<IDragHandler>(go)?.OnDrag(e);
            Handler<IEndDragHandler>(go)?.OnEndDrag(e);
            return true;
        }

        /// <summary>Sets a Slider, Toggle or Dropdown as a player would.</summary>
        public static bool Set(string path, string value)
        {
            GameObject go = Find(path);
            if (go == null) return false;
            if (go.GetComponent<Slider>() is Slider s) s.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (go.GetComponent<Toggle>() is Toggle t) t.isOn = bool.Parse(value);
            else if (go.GetComponent<Dropdown>() is Dropdown d) d.value = int.Parse(value, CultureInfo.InvariantCulture);
            else return false;
            return true;
        }

        /// <summary>The active objects, indented, with what a player would see of each.</summary>
        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.transform.m_Parent == null && go.activeSelf && !go.m_Destroyed) Describe(go, 0, sb);
            }
            return sb.ToString();
        }

        static string N(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }

        static string V(Vector3 v) { return "(" + N(v.x) + ", " + N(v.y) + ", " + N(v.z) + ")"; }

        static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(go.name);
            Transform t = go.transform;
            if (t.m_LocalPosition.x != 0 || t.m_LocalPosition.y != 0 || t.m_LocalPosition.z != 0) sb.Append(" pos=").Append(V(t.m_LocalPosition));
            Vector3 rot = t.localEulerAngles;
            if (N(rot.x) != "0" || N(rot.y) != "0" || N(rot.z) != "0") sb.Append(" rot=").Append(V(rot));
            if (t.m_LocalScale.x != 1 || t.m_LocalScale.y != 1 || t.m_LocalScale.z != 1) sb.Append(" scale=").Append(V(t.m_LocalScale));
            foreach (Component c in go.m_Components)
            {
                switch (c)
                {
                    case Text text:
                        sb.Append(" \"").Append(text.m_Drawn).Append('"');
                        break;
                    case Image image:
                        if (image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
                        break;
                    case Button button:
                        sb.Append(button.interactable ? " [button]" : " [button disabled]");
                        break;
                    case Toggle toggle:
                        sb.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
                        break;
                    case Slider slider:
                        sb.Append(" [slider ").Append(N(slider.value)).Append(" of ").Append(N(slider.minValue)).Append("..").Append(N(slider.maxValue)).Append(']');
                        break;
                    case Dropdown dropdown:
                        sb.Append(" [dropdown ").Append(dropdown.value).Append(']');
                        break;
                    case AudioSource audio:
                        sb.Append(" audio=").Append(audio.clip != null ? audio.clip.name : "none").Append(" volume=").Append(N(audio.volume))
                            .Append(audio.isPlaying ? " playing" : (audio.m_Paused ? " paused" : " stopped")).Append(audio.loop ? " loop" : "");
                        break;
                    case Animator animator:
                        if (animator.m_State != null) sb.Append(" anim=").Append(animator.m_State);
                        break;
                }
                if (c is Graphic g)
                {
                    if (g.m_Alpha != 1f) sb.Append(" alpha=").Append(N(g.m_Alpha));
                    if (g.material != null) sb.Append(" material=").Append(Floats(g.material));
                }
                if (c is MeshRenderer mr && mr.material != null) sb.Append(" material=").Append(Floats(mr.material));
            }
            sb.Append('\n');
            foreach (Transform child in t.m_Children)
            {
                if (child.gameObject.activeSelf) Describe(child.gameObject, depth + 1, sb);
            }
        }

        static string Floats(Material m)
        {
            StringBuilder sb = new StringBuilder(m.name);
            foreach (KeyValuePair<string, float> kv in m.m_Floats) sb.Append(' ').Append(kv.Key).Append('=').Append(N(kv.Value));
            return sb.ToString();
        }
    }
}
