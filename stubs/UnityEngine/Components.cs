// Stand-in for the Unity engine's built-in components: Camera (orthographic conversions from its
// position, orthographicSize and the Screen size), renderers, AudioSource and AudioListener,
// legacy Animation, ParticleSystem, LineRenderer and CanvasGroup. Audio and animation are state
// holders: a clip "plays" until its length has passed on the frame loop.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        float _OrthographicSize = 5f;

        public bool orthographic { get; set; }
        public float orthographicSize { get { return _OrthographicSize; } set { _OrthographicSize = value; } }
        float? _Aspect;

        /// <summary>The screen's aspect until the game sets one.</summary>
        public float aspect
        {
            get { return _Aspect ?? (float)Screen.width / Screen.height; }
            set { _Aspect = value; }
        }
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Cameras start orthographic here, while a Unity camera component starts with a
        /// perspective projection.
        /// </summary>
        public Camera() { orthographic = true; }

        /// <summary>The enabled camera tagged MainCamera, the active scene's first.</summary>
        public static Camera main
        {
            get
            {
                Camera[] all = Engine.FindComponents(typeof(Camera), false).Cast<Camera>()
                    .Where(c => c._Enabled && c.CompareTag("MainCamera")).ToArray();
                return all.FirstOrDefault(c => c.gameObject.scene.Data == Engine.ActiveSceneData) ?? all.FirstOrDefault();
            }
        }

        /// <summary>The scene's main camera, made when the scene has none yet (the placeholder for a Camera field).</summary>
        internal static Camera MainOf(SceneData scene)
        {
            foreach (GameObject go in Engine.Objects)
            {
                if (go.Alive && go.scene.Data == scene && go.CompareTag("MainCamera") && go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
            }
            GameObject cam = new GameObject("Main Camera", scene);
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0f, 0f, -10f);
            return cam.AddComponent<Camera>();
        }

        float HalfHeight { get { return _OrthographicSize; } }
        float HalfWidth { get { return _OrthographicSize * aspect; } }

        /// <summary>
        /// These conversions always treat the camera as orthographic and unrotated. They read
        /// neither the orthographic flag nor the rotation and ignore any viewport rect, whereas
        /// Unity's conversions use the real projection.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * 2f * HalfWidth, c.y + (v.y - 0.5f) * 2f * HalfHeight, c.z + v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / (2f * HalfWidth) + 0.5f, (w.y - c.y) / (2f * HalfHeight) + 0.5f, w.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public class Renderer : Component
    {
        Material _Material;

        public bool enabled { get; set; }
        public string sortingLayerName { get; set; }
        public int sortingOrder { get; set; }

        public Renderer()
        {
            enabled = true;
            sortingLayerName = "Default";
        }

        public Material sharedMaterial
        {
            get { return _Material ?? (_Material = new Material { name = "Default" }); }
            set { _Material = value; }
        }

        /// <summary>
        /// The getter hands out the shared material itself. Unity's renderer.material makes a copy
        /// for this renderer on first use.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { _Material = value; } }

        /// <summary>A unit square at the object, scaled with it.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), 0f));
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public SpriteRenderer() { color = Color.white; }

        public Sprite sprite { get; set; }
        public Color color { get; set; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        internal readonly Dictionary<int, Vector3> _Positions = new Dictionary<int, Vector3>();

        public void SetPosition(int index, Vector3 position) { _Positions[index] = position; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public CanvasGroup()
        {
            alpha = 1f;
            blocksRaycasts = true;
            interactable = true;
        }

        public float alpha { get; set; }
        public bool blocksRaycasts { get; set; }
        public bool interactable { get; set; }
    }

    public sealed class AudioListener : Behaviour
    {
        static AudioListener()
        {
            Engine.Resetting += delegate { pause = false; volume = 1f; };
            volume = 1f;
        }

        public static bool pause { get; set; }
        public static float volume { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> _Sounding = new List<AudioSource>();

        /// <summary>Every clip this source was asked to play, newest last (Play and PlayOneShot).</summary>
        internal readonly List<AudioClip> Played = new List<AudioClip>();
        readonly List<float> _OneShots = new List<float>();
        bool _Playing;
        bool _Paused;

        static AudioSource()
        {
            Engine.Resetting += delegate { _Sounding.Clear(); };
            Engine.LateTick += Tick;
        }

        public AudioSource()
        {
            volume = 1f;
            pitch = 1f;
        }

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; }
        public float pitch { get; set; }
        public float time { get; set; }
        public bool ignoreListenerPause { get; set; }

        public bool isPlaying { get { return !_Paused && (_Playing || _OneShots.Count > 0); } }

        public void Play()
        {
            if (clip == null) return;
            Played.Add(clip);
            _Playing = true;
            _Paused = false;
            time = 0f;
            Sound();
        }

        public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }

        /// <summary>
        /// volumeScale is ignored. The source's own volume also changes nothing here.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot == null) return;
            Played.Add(oneShot);
            _OneShots.Add(oneShot.length);
            Sound();
        }

        public void Stop()
        {
            _Playing = false;
            _OneShots.Clear();
            time = 0f;
        }

        public void Pause() { _Paused = true; }
        public void UnPause() { _Paused = false; }

        void Sound()
        {
            if (!_Sounding.Contains(this)) _Sounding.Add(this);
        }

        static void Tick()
        {
            foreach (AudioSource s in _Sounding.ToList())
            {
                if (!s.Alive) { _Sounding.Remove(s); continue; }
                if (s._Paused || (AudioListener.pause && !s.ignoreListenerPause)) continue;
                float dt = Time.unscaledDeltaTime * s.pitch;
                if (s._Playing && s.clip != null)
                {
                    s.time += dt;
                    if (s.time >= s.clip.length)
                    {
                        if (s.loop) s.time %= s.clip.length;
                        else { s._Playing = false; s.time = 0f; }
                    }
                }
                for (int i = s._OneShots.Count - 1; i >= 0; i--)
                {
                    s._OneShots[i] -= dt;
                    if (s._OneShots[i] <= 0f) s._OneShots.RemoveAt(i);
                }
                if (!s._Playing && s._OneShots.Count == 0) _Sounding.Remove(s);
            }
        }
    }

    /// <summary>
    /// The legacy animation component. A blank one holds a one-second clip named "clip", and answers
    /// any clip name asked. A clip's events call their methods as its time passes them.
    /// </summary>
    public sealed class Animation : Behaviour
    {
        static readonly List<Animation> _Running = new List<Animation>();
        readonly Dictionary<string, AnimationState> _States = new Dictionary<string, AnimationState>();
        AnimationState _Current;

        static Animation()
        {
            Engine.Resetting += delegate { _Running.Clear(); };
            Engine.LateTick += Tick;
        }

        public Animation() { clip = new AnimationClip { name = "clip" }; }

        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                // Any unknown name gets a new one-second state here. Unity's indexer gives null
                // for a clip the component lacks.
                if (!_States.TryGetValue(name, out s))
                {
                    AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
                    s = new AnimationState { _Clip = c };
                    _States[name] = s;
                }
                return s;
            }
        }

        public bool isPlaying { get { return _Current != null && _Current._Time < _Current._Clip.length; } }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        /// <summary>
        /// This always returns true and starts even a clip the component never had. Unity's Play
        /// returns false for an unknown animation.
        /// </summary>
        public bool Play(string animation)
        {
            _Current = this[animation];
            _Current._Time = 0f;
            if (!_Running.Contains(this)) _Running.Add(this);
            return true;
        }

        static void Tick()
        {
            foreach (Animation a in _Running.ToList())
            {
                if (!a.Alive || a._Current == null) { _Running.Remove(a); continue; }
                if (!a._Enabled || !a.gameObject.activeInHierarchy) continue;
                float from = a._Current._Time;
                a._Current._Time += Time.deltaTime * a._Current.speed;
                // An AnimationEvent calls its method on the scripts of the animation's object as its time passes.
                foreach (KeyValuePair<float, string> e in a._Current._Clip._Events.ToList())
                {
                    if (e.Key > (from == 0f ? -1f : from + 1e-5f) && e.Key <= a._Current._Time + 1e-5f) Engine.Send(a.gameObject, e.Value);
                }
                if (!a.isPlaying) _Running.Remove(a);
            }
        }
    }

    public sealed class AnimationState
    {
        internal AnimationClip _Clip;
        internal float _Time;

        public AnimationState() { speed = 1f; }

        public float speed { get; set; }
    }

    public struct AnimatorStateInfo { }

    public sealed class ParticleSystem : Component
    {
        float _Rate = 10f;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct EmissionModule
        {
            readonly ParticleSystem _System;

            internal EmissionModule(ParticleSystem system) { _System = system; }

            public MinMaxCurve rateOverTime
            {
                get { return new MinMaxCurve(_System._Rate); }
                set { _System._Rate = value.constantMax; }
            }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { constantMax = constant; }

            public float constantMax { get; set; }
        }
    }

    /// <summary>A 3D collider, a box of its size around its object (scaled with it), for OnTriggerEnter.</summary>
    public class Collider : Component
    {
        internal Vector3 _Size = Vector3.one;

        public bool isTrigger { get; set; }

        internal bool Touches(Collider other)
        {
            Vector3 d = transform.position - other.transform.position;
            Vector3 a = Vector3.Scale(_Size, transform.lossyScale), b = Vector3.Scale(other._Size, other.transform.lossyScale);
            return Mathf.Abs(d.x) * 2f <= Mathf.Abs(a.x) + Mathf.Abs(b.x) && Mathf.Abs(d.y) * 2f <= Mathf.Abs(a.y) + Mathf.Abs(b.y)
                && Mathf.Abs(d.z) * 2f <= Mathf.Abs(a.z) + Mathf.Abs(b.z);
        }
    }

    public sealed class Collision2D
    {
        internal Collider2D _Collider;

        internal Collision2D(Collider2D collider) { _Collider = collider; }

        public GameObject gameObject { get { return _Collider.gameObject; } }
    }
}
