// Stands in for the Unity engine's built-in components and assets. Nothing is drawn or heard: each
// holds its state, and meshes, materials, animation and audio act on it as the scripts rely on.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the state of built-in components and assets without drawing or playing anything. Mesh
    /// filters and renderers hand out their own copy of a shared mesh or material on first use, and
    /// forget that ownership when copied. Animation and AudioSource advance their times in
    /// EngineUpdate each frame and stop at the end unless set to loop.
    /// </summary>
    public class Font : Object
    {
        internal Font() { }
    }

    public class Texture : Object
    {
        internal Texture() { }

        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        internal Color[] pixels;

        /// <summary>A host-made texture; pixels run row by row from the bottom left.</summary>
        internal Texture2D(int width, int height, Color[] pixels)
        {
            this.width = width;
            this.height = height;
            this.pixels = pixels;
        }

        /// <summary>Coordinates outside the texture are clamped to its edge.</summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color> { ["_Color"] = Color.white };
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        internal Material() { }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => textures.TryGetValue("_MainTex", out var t) ? t : null;
            set => textures["_MainTex"] = value;
        }

        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : new Color(0, 0, 0, 0);
        public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
        public void SetTexture(string propertyName, Texture texture) => textures[propertyName] = texture;
        public void SetTextureOffset(string propertyName, Vector2 offset) => offsets[propertyName] = offset;

        internal Material Copy()
        {
            var m = new Material { name = name + " (Instance)" };
            foreach (var kv in colors) m.colors[kv.Key] = kv.Value;
            foreach (var kv in textures) m.textures[kv.Key] = kv.Value;
            foreach (var kv in offsets) m.offsets[kv.Key] = kv.Value;
            return m;
        }
    }

    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        Vector3[] normalArray = new Vector3[0];
        Vector2[] uvArray = new Vector2[0];
        Color[] colorArray = new Color[0];
        int[] triangleArray = new int[0];
        internal Bounds localBounds;

        public Mesh() { }

        /// <summary>Like the engine, every array is handed out and taken in as a copy.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])vertexArray.Clone();
            set
            {
                vertexArray = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public Vector3[] normals { get => (Vector3[])normalArray.Clone(); set => normalArray = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvArray.Clone(); set => uvArray = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])colorArray.Clone(); set => colorArray = (Color[])value.Clone(); }
        public int[] triangles { get => (int[])triangleArray.Clone(); set => triangleArray = (int[])value.Clone(); }
        public int vertexCount => vertexArray.Length;

        internal Vector3[] VertexData => vertexArray;
        internal int[] TriangleData => triangleArray;

        public void RecalculateBounds() => localBounds = Bounds.Around(vertexArray);

        /// <summary>Each vertex's normal is the area-weighted sum of the faces that use it.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[vertexArray.Length];
            for (var i = 0; i + 2 < triangleArray.Length; i += 3)
            {
                int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
                var face = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (var i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normalArray = n;
        }

        internal Mesh Copy()
        {
            var m = (Mesh)ShallowCopy();
            m.name = name + " Instance";
            return m;
        }
    }

    public class MeshFilter : Component
    {
        Mesh shared;
        bool owned;

        public Mesh sharedMesh
        {
            get => shared;
            set { shared = value; owned = false; }
        }

        /// <summary>This object's own copy of its mesh, made on first use after the mesh is set, so edits stay on this object.</summary>
        public Mesh mesh
        {
            get
            {
                if (!owned && shared != null) shared = shared.Copy();
                owned = true;
                return shared;
            }
            set => sharedMesh = value;
        }

        internal override void OnCopied(Dictionary<Object, Object> map) => owned = false;
    }

    public class Renderer : Component
    {
        Material mat;
        bool owned;

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        /// <summary>Nothing is drawn, so an enabled renderer on a running object counts as seen.</summary>
        public bool isVisible => enabled && gameObject.Runs;

        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!owned && mat != null) mat = mat.Copy();
                owned = true;
                return mat;
            }
            set { mat = value; owned = false; }
        }

        /// <summary>The world box around the mesh's vertices (a unit box without a mesh).</summary>
        public Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                var verts = filter != null && filter.sharedMesh != null ? filter.sharedMesh.VertexData : new[] { -0.5f * Vector3.one, 0.5f * Vector3.one };
                return WorldBox(transform, Bounds.Around(verts));
            }
        }

        internal static Bounds WorldBox(Transform t, Bounds local)
        {
            var corners = new List<Vector3>();
            for (var i = 0; i < 8; i++)
                corners.Add(t.TransformPoint(local.center + Vector3.Scale(new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1), local.extents)));
            return Bounds.Around(corners);
        }

        internal override void OnCopied(Dictionary<Object, Object> map) => owned = false;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[0];

        public void SetVertexCount(int count) => System.Array.Resize(ref positions, count);
        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        internal override void OnCopied(Dictionary<Object, Object> map)
        {
            base.OnCopied(map);
            positions = (Vector3[])positions.Clone();
        }
    }

    public class TextMesh : Component
    {
        string content = "";

        public Font font { get; set; }
        public float lineSpacing { get; set; } = 1;

        public string text
        {
            get => content;
            set
            {
                // Unlike Unity, a changed text on a running object is also told to the host, with
                // line breaks shown as " | ".
                if (content != value && gameObject != null && gameObject.Runs) Host.report?.Invoke("text " + name + ": " + (value ?? "").Replace("\n", " | "));
                content = value;
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        /// <summary>
        /// Nothing falls here whatever this is set to, whereas Unity pulls a non-kinematic
        /// rigidbody with useGravity set down each physics step.
        /// </summary>
        public bool useGravity { get; set; } = true;
    }

    public class ParticleEmitter : Component
    {
        /// <summary>
        /// No particles are made here while emit is set; a Unity emitter spawns them each frame.
        /// </summary>
        public bool emit { get; set; } = true;
        public float minEmission { get; set; }
        public float maxEmission { get; set; }
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2
    }

    public class TrackedReference
    {
        internal TrackedReference() { }

        public static implicit operator bool(TrackedReference r) => !ReferenceEquals(r, null);
    }

    public class AnimationClip : Object
    {
        internal AnimationClip() { }

        public float length { get; internal set; }
    }

    public class AnimationState : TrackedReference
    {
        internal AnimationState() { }

        internal string stateName;
        internal bool playing;

        public AnimationClip clip { get; internal set; }
        public int layer { get; set; }
        public float speed { get; set; } = 1;
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip.length;
    }

    /// <summary>Plays the clips the host gave it: a playing state's time runs at its speed; Once stops at its end, Loop wraps.</summary>
    public class Animation : Component, IEnumerable
    {
        internal List<AnimationState> states = new List<AnimationState>();
        WrapMode mode = WrapMode.Once;

        public WrapMode wrapMode
        {
            get => mode;
            set
            {
                mode = value;
                foreach (var s in states) s.wrapMode = value;
            }
        }

        public AnimationState this[string name] => states.FirstOrDefault(s => s.stateName == name);

        internal void AddClip(string name, float length) =>
            states.Add(new AnimationState { stateName = name, clip = new AnimationClip { name = name, length = length }, wrapMode = mode });

        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null) return false;
            foreach (var s in states) if (s.layer == state.layer) s.playing = false;
            state.playing = true;
            return true;
        }

        /// <summary>
        /// Both overloads switch at once as Play does, and fadeLength is ignored, whereas Unity
        /// blends the clip in over the fade time (0.3 seconds when none is given).
        /// </summary>
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);

        internal bool IsPlaying(string name) => this[name]?.playing ?? false;

        public IEnumerator GetEnumerator() => states.ToList().GetEnumerator();

        internal override void EngineUpdate(float deltaTime)
        {
            foreach (var s in states.Where(s => s.playing))
            {
                s.time += deltaTime * s.speed;
                if (s.time < s.length) continue;
                if (s.wrapMode == WrapMode.Loop) s.time = s.length > 0 ? s.time % s.length : 0;
                else s.playing = false;
            }
        }

        internal override void OnCopied(Dictionary<Object, Object> map) =>
            states = states.Select(s => new AnimationState { stateName = s.stateName, clip = s.clip, layer = s.layer, speed = s.speed, wrapMode = s.wrapMode }).ToList();
    }

    public class AudioClip : Object
    {
        internal AudioClip(float length) { this.length = length; }

        public float length { get; }
    }

    public class AudioListener : Component
    {
        public static float volume { get; set; } = 1;
    }

    /// <summary>Plays nothing aloud: a playing source's time runs on through its clip and stops at the end unless it loops.</summary>
    public class AudioSource : Component
    {
        bool playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public float time { get; set; }
        public bool isPlaying => playing;

        public void Play()
        {
            if (clip == null) return;
            time = 0;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
            time = 0;
        }

        internal override void EngineUpdate(float deltaTime)
        {
            if (!playing) return;
            time += deltaTime * System.Math.Abs(pitch);
            if (time < clip.length) return;
            if (!loop) Stop();
            else time = clip.length > 0 ? time % clip.length : 0;
        }
    }
}
