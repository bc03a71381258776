// Stand-in for Unity's rendering, audio, animation and camera components (UnityEngine). Nothing is
// drawn or played: they keep what is set on them, and a played sound is written to the log.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { texture = texture, pixelsPerUnit = pixelsPerUnit, name = string.Empty };
        }
    }

    public class Material
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color color) { colors[name] = color; }
        public Color GetColor(string name) { Color color; return colors.TryGetValue(name, out color) ? color : Color.white; }
    }

    public class Renderer : Component
    {
        Material instance;

        public Material material { get { return instance ?? (instance = new Material()); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Camera : Behaviour
    {
        /// <summary>The enabled camera of the loaded scene.</summary>
        public static Camera main
        {
            // Returns any enabled camera, whatever its tag; Unity's Camera.main returns the first
            // enabled camera tagged MainCamera, and null when there is none.
            get { return System.Array.Find(FindObjectsOfType<Camera>(), camera => camera.enabled); }
        }

        // Screen and world are one to one.
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(position, new Vector3(0, 0, 1)); }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { Debug.Log("Sound: " + clip.name); }
    }

    public class AnimationClip : Object { }

    public class AnimationEvent
    {
        public string stringParameter;
        public int intParameter;
    }

    public class Animation : Behaviour
    {
        string playing;

        /// <summary>
        /// Always returns true and records the name, even for an animation the component lacks;
        /// Unity's Animation.Play returns false when it cannot play the named animation.
        /// </summary>
        public bool Play(string animation) { playing = animation; return true; }
        public void CrossFade(string animation) { playing = animation; }
        public bool IsPlaying(string name) { return playing == name; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetInteger(string name, int value) { integers[name] = value; }
        public int GetInteger(string name) { int value; integers.TryGetValue(name, out value); return value; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool value; bools.TryGetValue(name, out value); return value; }
    }
}
