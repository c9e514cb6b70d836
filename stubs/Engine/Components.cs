// Stand-in for the Unity engine's built-in components, kept as plain state: Animator, Animation,
// Renderer, Material, Light, Camera, AudioSource, ParticleSystem, Rigidbody, Collider, assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public class AnimationClip
    {
        public float length = 1;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    /// <summary>Plain: the state played with its normalized time and parameters; fires no events.</summary>
    public class Animator : Behaviour
    {
        public string state = "";
        /// <summary>
        /// Nothing here advances normalizedTime over frames, unlike Unity, where it grows as the
        /// state plays. It changes only through Play, Rebind or direct assignment.
        /// </summary>
        public float normalizedTime;
        // The current state's clip.
        public AnimationClip clip = new AnimationClip();
        public float speed { get; set; } = 1;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName;
            this.normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
        }
        public void Stop() => speed = 0;
        public void Rebind() { floats.Clear(); bools.Clear(); state = ""; normalizedTime = 0; }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        /// <summary>
        /// The layer argument is ignored, unlike Unity, which reads the given layer. Every layer
        /// reports the one state set by Play.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { normalizedTime = normalizedTime };
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer) => new[] { new AnimatorClipInfo { clip = clip } };
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play here always starts and returns true, even with no clip, unlike Unity, which returns
        /// false when there is nothing to play.
        /// </summary>
        public bool Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : new Color(0, 0, 0, 0);
        public void SetColor(string property, Color value) => colors[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out var f) ? f : 0;
        public void SetFloat(string property, float value) => floats[property] = value;
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool instanced;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial
        {
            get => shared.FirstOrDefault();
            set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set => shared = (Material[])value.Clone(); }
        public Material material { get => materials.FirstOrDefault(); set => sharedMaterial = value; }
        public Material[] materials
        {
            get
            {
                if (!instanced) { shared = shared.Select(m => m == null ? null : new Material(m)).ToArray(); instanced = true; }
                return (Material[])shared.Clone();
            }
            set => sharedMaterials = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public float shadowStrength = 1;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main => Host.SceneObjects().Where(g => g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where it turns false when a non-looping
        /// clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant { get; set; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public MinMaxCurve rate { get => system.rate; set => system.rate = value; }
        }

        MinMaxCurve rate;
        public float playbackSpeed = 1;
        public bool isPlaying { get; private set; } = true;
        public bool isPaused { get; private set; }
        public EmissionModule emission => new EmissionModule { system = this };
        public void Play() { isPlaying = true; isPaused = false; }
        public void Pause() { isPlaying = false; isPaused = true; }
        public void Stop() { isPlaying = false; isPaused = false; }
    }

    public class Rigidbody : Component
    {
        internal Vector3 force;
        public float mass = 1;
        public Vector3 velocity;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void AddForce(Vector3 f) => force += f;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;
        /// <summary>
        /// Any collider but a BoxCollider counts as a point at its transform here, unlike Unity's
        /// own sphere, capsule and mesh shapes.
        /// </summary>
        internal virtual Vector3 Center => transform.position;
        internal virtual Vector3 Extents => Vector3.zero;
        internal bool Overlaps(Collider o)
        {
            Vector3 d = Center - o.Center, e = Extents + o.Extents;
            return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y && Mathf.Abs(d.z) <= e.z;
        }
    }

    /// <summary>An axis-aligned box in world space: rotation is not applied.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => transform.TransformPoint(center);
        internal override Vector3 Extents
        {
            get { var s = Vector3.Scale(size, transform.lossyScale) / 2; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
        }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/&lt;path&gt;.* beside the program (src/Resources is copied there).</summary>
        public static T Load<T>(string path) where T : Object
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // Only TextAsset loads in this stub, and any other type gives null, unlike Unity,
            // which also loads sprites, prefabs and other assets.
            if (file == null || typeof(T) != typeof(TextAsset)) return null;
            return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
    }
}
