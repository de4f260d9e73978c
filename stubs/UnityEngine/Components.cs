// Stand-in for the Unity engine: renderers, animator, particles, audio and the camera (state kept, nothing drawn or played).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public bool enabled = true;
        public Vector2 spriteSize = Vector2.one;
        /// <summary>
        /// These bounds are centered on the origin whatever the object's position, while Unity
        /// centers a renderer's bounds on the renderer's place in the world.
        /// </summary>
        public Bounds bounds => new Bounds { size = new Vector3(spriteSize.x * transform.lossyScale.x, spriteSize.y * transform.lossyScale.y, 0) };
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public string state { get; private set; }
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void Play(string stateName) => state = stateName;
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool playOnAwake = true;
        public float pitch = 1;
        internal bool woken;
        /// <summary>
        /// isPlaying stays true after Play until Stop is called, because no clip ever ends here,
        /// while in Unity it turns false once a clip that does not loop finishes.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        // The first time the source is enabled and active, it plays its clip if playOnAwake is on.
        internal void Wake()
        {
            if (woken || !on || !gameObject.activeInHierarchy) return;
            woken = true;
            if (playOnAwake && clip != null) Play();
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.components.OfType<Camera>()
            .FirstOrDefault(c => !c.destroyed && c.on && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));

        float aspect => Screen.width / (float)Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            return new Vector3(c.x + (s.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, c.y + (s.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + s.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3(((w.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width, ((w.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, w.z - c.z);
        }
    }
}
