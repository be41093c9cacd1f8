// Stand-in for the Unity engine (UnityEngine): renderers, sprites, fonts, cameras, canvas groups and GUILayout,
// plainly (nothing is drawn; they hold the state the game reads and writes).
using System;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        // The replay records and plays back this field as "m_Color.r", "m_Color.g", "m_Color.b", "m_Color.a".
        [SerializeField] internal Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    /// <summary>An image asset. The host makes a blank one with Sprite.Create(name).</summary>
    public sealed class Sprite : Object
    {
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;
        [SerializeField] float m_PixelsPerUnit = 100f;

        Sprite() { }

        public Rect rect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

        /// <summary>Not part of Unity's API: a blank sprite of the given size in pixels, pivot in the middle.</summary>
        public static Sprite Create(string name, float width = 100f, float height = 100f, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                name = name,
                m_Rect = new Rect(0, 0, width, height),
                m_Pivot = new Vector2(width / 2f, height / 2f),
                m_PixelsPerUnit = pixelsPerUnit
            };
        }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_Aspect = -1f;

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public bool isOrthoGraphic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }

        /// <summary>Width over height: from the Screen unless set (ResetAspect returns to the Screen's).</summary>
        public float aspect
        {
            get { return m_Aspect > 0 ? m_Aspect : (float)Screen.width / Screen.height; }
            set { m_Aspect = value; }
        }
        public void ResetAspect() { m_Aspect = -1f; }

        /// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                var cameras = Engine.Live<Camera>().Where(c => c.enabled).ToArray();
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        // Half the view's height and width at the given depth in front of the camera.
        float HalfHeight(float depth)
        {
            return m_Orthographic ? m_OrthographicSize : depth * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeight(local.z), halfW = halfH * aspect;
            float x = halfW == 0 ? 0 : local.x / halfW, y = halfH == 0 ? 0 : local.y / halfH;
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    /// <summary>Fades a UI hierarchy and switches its interaction: Selectables under a group that is not
    /// interactable can't be used, and one that doesn't block raycasts lets no pointer reach its hierarchy.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }

        /// <summary>Whether every group from the object up to the root (or to one that ignores its parents) allows it.</summary>
        internal static bool Allows(GameObject go, Func<CanvasGroup, bool> allows)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!allows(g)) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }
    }

    public sealed class GUILayoutOption { }

    /// <summary>Immediate-mode GUI: draws nothing.</summary>
    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
    }
}
