// Stand-in for Unity's rendering, particle and audio components, as plain placeholders that keep
// their state and draw or play nothing: Camera, MeshRenderer (its own Material; bounds = the
// transform's box), TrailRenderer, ParticleSystem, AudioSource, AudioClip, Sprite, and the
// AudioMixer of UnityEngine.Audio (SetFloat / GetFloat on the parameters it exposes).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }

    public class Material
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out Color value) ? value : Color.black;
        }

        internal Material Copy()
        {
            return new Material { colors = new Dictionary<string, Color>(colors) };
        }
    }

    public class MeshRenderer : Component
    {
        /// <summary>
        /// Unity clones the material for this renderer on first read of renderer.material. Here it
        /// is a plain field, so no copy is made.
        /// </summary>
        public Material material = new Material();

        public Bounds bounds
        {
            get { return new Bounds(transform.position, transform.lossyScale); }
        }
    }

    public class TrailRenderer : Component
    {
        /// <summary>
        /// Clear does nothing in this stub, whereas Unity's TrailRenderer.Clear removes every point
        /// of the trail.
        /// </summary>
        public void Clear()
        {
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public AudioMixer(params string[] exposedParameters)
        {
            foreach (string parameter in exposedParameters)
            {
                exposed[parameter] = 0;
            }
        }

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name))
            {
                return false;
            }

            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return exposed.TryGetValue(name, out value);
        }
    }
}
