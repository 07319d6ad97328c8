// Stand-in for the Unity engine: parts that only hold state (animator, renderers, materials, rigidbody).
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        // Every SetTrigger call in order (tests read it); a set trigger also reads true through GetBool.
        public List<string> triggers = new List<string>();
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        public bool WasTriggered(string name) => triggers.Contains(name);
        /// <summary>
        /// Any parameter name is stored here without a controller, while Unity only has the
        /// parameters defined in the controller and warns for others. Unity also clears a set
        /// trigger when a transition uses it; here it reads true until ResetTrigger is called.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); parameters[name] = true; }
        public void ResetTrigger(string name) => parameters[name] = false;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material shared;

        public Material sharedMaterial { get => shared; set => shared = value; }
        // Like Unity: the first read copies the shared material into an instance owned by this renderer.
        public Material material
        {
            get
            {
                if (shared != null && shared.owner != this) shared = new Material(shared) { name = shared.name + " (Instance)", owner = this };
                return shared;
            }
            set { shared = value; if (value != null) value.owner = this; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class Sprite : Object { }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> registered = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        Shader() { }

        // Host/test side: makes Find(name) return a shader.
        public static Shader Register(string name)
        {
            if (!registered.TryGetValue(name, out var s) || s == null) registered[name] = s = new Shader { name = name };
            return s;
        }
        public static Shader Find(string name) => name != null && registered.TryGetValue(name, out var s) && s != null ? s : null;
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        internal Renderer owner;
        Dictionary<int, float> floats = new Dictionary<int, float>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            floats = new Dictionary<int, float>(source.floats);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var v) ? v : 0f;
    }

    public class LineRenderer : Renderer
    {
        // Like Unity, a new line has two points.
        Vector3[] points = { Vector3.zero, new Vector3(0, 0, 1) };
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get => points.Length;
            set { var p = new Vector3[Mathf.Max(0, value)]; System.Array.Copy(points, p, Mathf.Min(points.Length, p.Length)); points = p; }
        }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        // Like Unity: only the first positionCount entries are used.
        public void SetPositions(Vector3[] positions) => System.Array.Copy(positions, points, Mathf.Min(positions.Length, points.Length));
        public int GetPositions(Vector3[] positions)
        {
            int n = Mathf.Min(positions.Length, points.Length);
            System.Array.Copy(points, positions, n);
            return n;
        }
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        /// <summary>
        /// No angular drag acts on this value here, while Unity damps angular velocity by the
        /// body's angular drag on each physics step.
        /// </summary>
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;

        // Unit mass and inertia: the torque, turned from local into world axes, is added at once
        // (Force and Acceleration over one fixed step), then capped at maxAngularVelocity.
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Vector3 t = transform.rotation * torque;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) t *= Time.fixedDeltaTime;
            angularVelocity = Vector3.ClampMagnitude(angularVelocity + t, maxAngularVelocity);
        }
    }
}
