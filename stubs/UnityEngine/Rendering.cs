// Stands in for the Unity engine's camera, renderers, sprites, textures, materials, animator and
// audio. Nothing is drawn or heard: each is a plain holder of what it is given. The camera is
// orthographic and maps screen pixels to world units; PlayOneShot writes "[audio] <clip>" to stderr.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// The phone's screen, 1080 by 1920 pixels.
    /// </summary>
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    /// <summary>
    /// Orthographic camera: orthographicSize world units from the screen's centre to its top edge.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 10f;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main => (Camera)Engine.components.Find(c => c is Camera camera && !c.destroyed && camera.enabled
            && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");

        private float unitsPerPixel => orthographicSize / (Screen.height / 2f);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * unitsPerPixel, c.y + (position.y - Screen.height / 2f) * unitsPerPixel, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3((position.x - c.x) / unitsPerPixel + Screen.width / 2f, (position.y - c.y) / unitsPerPixel + Screen.height / 2f, position.z - c.z);
        }

        // Starts at the world point under the screen point, at the camera's z, looking along +z.
        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), new Vector3(0f, 0f, 1f));

        // Copies the other camera's settings and its transform's position and rotation.
        public void CopyFrom(Camera other)
        {
            orthographicSize = other.orthographicSize;
            depth = other.depth;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.eulerAngles = other.transform.eulerAngles;
        }

        public void Render() { }
    }

    /// <summary>
    /// Base of the things that draw.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
    }

    /// <summary>
    /// Draws a sprite in the world.
    /// </summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>
    /// A named picture; the start makes blank ones with Sprite.Create and a name.
    /// </summary>
    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect, texture = texture };
    }

    /// <summary>
    /// Base of textures.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>
    /// A texture whose pixels are kept in memory (allocated when first used).
    /// </summary>
    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public Color[] GetPixels() => (Color[])(_pixels ?? new Color[width * height]).Clone();

        public void SetPixels(Color[] colors) => _pixels = (Color[])colors.Clone();

        public void Apply() { }
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    /// <summary>
    /// A texture a camera renders into; nothing is rendered here.
    /// </summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    /// <summary>
    /// Holds the colours and textures set on it by property name.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        internal Material() { }

        public void SetColor(string name, Color value) => _properties[name] = value;
        public void SetTexture(string name, Texture value) => _properties[name] = value;
    }

    /// <summary>
    /// Animation state machine: starts in "Idle"; SetTrigger(t) makes t the state for one clip
    /// length (0.5 s of scaled time, advanced in its Update), then "Idle" again. Bools are only kept.
    /// </summary>
    public class Animator : Behaviour
    {
        private const float ClipLength = 0.5f;

        [NonSerialized] private Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        [NonSerialized] private string _state = "Idle";
        [NonSerialized] private float _timeLeft;

        public void SetBool(string name, bool value) => _bools[name] = value;

        public void SetTrigger(string name)
        {
            _state = name;
            _timeLeft = ClipLength;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(_state);

        private void Update()
        {
            if (_state != "Idle" && (_timeLeft -= Time.deltaTime) <= 0f) _state = "Idle";
        }
    }

    /// <summary>
    /// The state an Animator is in.
    /// </summary>
    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name)
        {
            _name = name;
        }

        public bool IsName(string name) => name == _name || name == "Base Layer." + _name;
    }

    /// <summary>
    /// Plays clips: each PlayOneShot writes "[audio] clip-name" to standard error.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Console.Error.WriteLine("[audio] " + (ReferenceEquals(clip, null) ? "null" : clip.name));
    }

    /// <summary>
    /// A named sound with nothing in it; the start makes them with AudioClip.Create.
    /// </summary>
    public sealed class AudioClip : Object
    {
        private AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    /// <summary>
    /// Root of a UI hierarchy.
    /// </summary>
    public class Canvas : Behaviour { }

    /// <summary>
    /// Static batching is a drawing optimisation: nothing to do here.
    /// </summary>
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
    }
}
