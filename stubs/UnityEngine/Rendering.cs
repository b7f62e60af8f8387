// Stand-in for the game engine's sprites and sounds (UnityEngine), plain: sprites are blank
// placeholders, and a sound that plays while the listener is audible is reported to the host.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public void Play()
        {
            if (AudioListener.volume > 0) Engine.Report("sound " + name);
        }

        /// <summary>Silent sounds have nothing to stop.</summary>
        public void Stop() { }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }
}
