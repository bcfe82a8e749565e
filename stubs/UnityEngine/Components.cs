// Stand-in for the Unity engine: audio, animation, rendering, camera and 2D collider components.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool isPlaying { get; private set; }

        internal bool m_Paused;

        public void Play()
        {
            isPlaying = true;
            m_Paused = false;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            isPlaying = false;
            m_Paused = true;
        }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        internal string m_State;

        public void Play(string stateName) { m_State = stateName; }
    }

    public class SpriteRenderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Component
    {
        public Material material { get; set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any Camera found counts here, unlike Unity, which takes the first enabled one tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }

        /// <summary>One world unit a pixel, with the screen centre at the world origin.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, position.z);
        }
    }

    public class PolygonCollider2D : Behaviour
    {
        public Vector2[] points { get; set; } = new Vector2[0];

        /// <summary>Even-odd test of the point against the polygon placed at the object's world position.</summary>
        public bool OverlapPoint(Vector2 point)
        {
            // Only position is applied, while Unity's collider also follows rotation and scale.
            Vector3 at = transform.position;
            float px = point.x - at.x, py = point.y - at.y;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > py) != (b.y > py) && px < (b.x - a.x) * (py - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }
    }
}
