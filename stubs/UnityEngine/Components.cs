// Stand-in of the Unity engine: the built-in components and assets that src/ uses. Rendering and sound are not
// rebuilt: renderers, cameras and animators hold what they are given; a sound plays for its clip's length on the
// stand-in's clock; an animation state runs for its clip's length and calls its events, as the engine does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Colliders only answer box and point queries built from the transform's position and lossy
    /// scale. Animator and AudioSource keep static lists of what is playing, which their Advance
    /// calls move on each frame.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        /// <summary>The world-space box this collider covers, axis-aligned.</summary>
        internal virtual (Vector2 min, Vector2 max) Bounds() => Box(transform.position, offset, Vector2.one);

        protected (Vector2, Vector2) Box(Vector3 position, Vector2 centre, Vector2 size)
        {
            Vector3 scale = transform.lossyScale;
            var c = new Vector2(position.x + centre.x * scale.x, position.y + centre.y * scale.y);
            var half = new Vector2(Math.Abs(size.x * scale.x) / 2, Math.Abs(size.y * scale.y) / 2);
            return (c - half, c + half);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override (Vector2 min, Vector2 max) Bounds() => Box(transform.position, offset, size);
    }

    /// <summary>Its box for queries is the box around its points.</summary>
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal Vector2[] WorldPoints()
        {
            Vector3 at = transform.position, scale = transform.lossyScale;
            return points.Select(p => new Vector2(at.x + (offset.x + p.x) * scale.x, at.y + (offset.y + p.y) * scale.y)).ToArray();
        }

        internal override (Vector2 min, Vector2 max) Bounds()
        {
            var min = new Vector2(points.Min(p => p.x), points.Min(p => p.y));
            var max = new Vector2(points.Max(p => p.x), points.Max(p => p.y));
            return Box(transform.position, offset + (min + max) / 2, max - min);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
    }

    public class PhysicsMaterial2D : Object { }

    public class Canvas : Behaviour { }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        public static Camera main
        {
            get
            {
                foreach (var go in EngineLoop.SceneObjects(true))
                    if (go.tag == "MainCamera" && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        /// <summary>Screen pixels to world units through this orthographic camera, on the stand-in's screen size.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Only an orthographic, unrotated view is computed here, and the camera's rotation is
            // ignored; Unity's uses the camera's full transform and projection.
            float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width / Screen.height;
            Vector3 at = transform.position;
            return new Vector3(at.x + (p.x / Screen.width * 2 - 1) * halfWidth, at.y + (p.y / Screen.height * 2 - 1) * halfHeight, at.z + p.z);
        }

        /// <summary>Nothing is drawn by the stand-in.</summary>
        public void Render() { }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        [NonSerialized] internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public float length { get; set; }
        public void AddEvent(AnimationEvent evt) => events.Add(evt);
    }

    /// <summary>Plays a state by the name of one of its clips; the clip's events call methods of the object's scripts.</summary>
    public class Animator : Behaviour
    {
        static readonly List<Animator> playing = new List<Animator>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        AnimationClip current;
        float time;

        public AnimationClip[] clips { get; set; } = new AnimationClip[0];
        public string currentState => current?.name;

        public void Play(string stateName)
        {
            current = clips.FirstOrDefault(c => c.name == stateName);
            time = 0;
            if (current != null && !playing.Contains(this)) playing.Add(this);
        }

        /// <summary>
        /// Names need not be declared here: an unknown name is stored, or is read back as false.
        /// Unity warns that such a parameter does not exist.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;

        internal static void Advance(float dt)
        {
            foreach (var animator in playing.ToArray())
            {
                if (!animator || animator.current == null || !animator.enabled || !animator.gameObject.activeInHierarchy)
                {
                    if (!animator) playing.Remove(animator);
                    continue;
                }
                var clip = animator.current;
                float before = animator.time;
                animator.time += dt;
                foreach (var evt in clip.events)
                    if ((evt.time > before || evt.time == 0 && before == 0) && evt.time <= animator.time) EngineLoop.SendToObject(animator.gameObject, evt.functionName);
                if (animator.time >= clip.length)
                {
                    if (animator.current == clip) animator.current = null;
                    playing.Remove(animator);
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public static class AudioSettings
    {
        /// <summary>
        /// The audio clock here is the game clock; Unity's dspTime comes from the audio system,
        /// apart from Time.time and its time scale.
        /// </summary>
        public static double dspTime => Time.time;
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> sources = new List<AudioSource>();
        double startAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float time { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => PlayScheduled(AudioSettings.dspTime);

        public void PlayScheduled(double dspTime)
        {
            if (clip == null) return;
            startAt = dspTime;
            time = 0;
            isPlaying = true;
            if (!sources.Contains(this)) sources.Add(this);
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
            sources.Remove(this);
        }

        internal static void Advance(float dt)
        {
            foreach (var source in sources.ToArray())
            {
                if (!source) { sources.Remove(source); continue; }
                if (AudioSettings.dspTime < source.startAt) continue;
                source.time += dt;
                if (source.time < source.clip.length) continue;
                if (source.loop) source.time -= source.clip.length;
                else source.Stop();
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is dropped here; Unity's sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture.name };
    }

    public enum TextureFormat { ARGB32 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>Pixels are RGBA bytes; PNG encoding and decoding are real, handed on to BigGustave.</summary>
    public class Texture2D : Texture
    {
        byte[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }

        /// <summary>
        /// Format and mipChain are ignored, and every texture holds four bytes per pixel, whereas
        /// Unity lays out pixels by the format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        /// <summary>Nothing is rendered by the stand-in, so the pixels read are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
                Array.Clear(pixels, (y * width + destX) * 4, Math.Max(0, Math.Min(width - destX, (int)source.width)) * 4);
        }

        public void Apply() { }

        /// <summary>A PNG through BigGustave; the engine keeps the bottom row first, a PNG the top row.</summary>
        public byte[] EncodeToPNG()
        {
            var png = BigGustave.PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int at = ((height - 1 - y) * width + x) * 4;
                    png.SetPixel(new BigGustave.Pixel(pixels[at], pixels[at + 1], pixels[at + 2], pixels[at + 3], false), x, y);
                }
            return png.Save();
        }

        /// <summary>
        /// Data goes only through a PNG reader, and true comes back on every path that returns.
        /// Unity's also reads JPG and returns false for data it cannot load.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            var png = BigGustave.Png.Open(data);
            (width, height, pixels) = (png.Width, png.Height, new byte[png.Width * png.Height * 4]);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var pixel = png.GetPixel(x, y);
                    int at = ((height - 1 - y) * width + x) * 4;
                    (pixels[at], pixels[at + 1], pixels[at + 2], pixels[at + 3]) = (pixel.R, pixel.G, pixel.B, pixel.A);
                }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text) => this.text = text;
        public override string ToString() => text;
    }
}
