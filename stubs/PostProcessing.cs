// Stand-in for Unity's Post Processing (UnityEngine.Rendering.PostProcessing): a volume whose
// profile holds effects with float settings. Nothing is rendered.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    public class FloatParameter
    {
        public float value;
    }

    public class PostProcessEffectSettings
    {
    }

    public class Vignette : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public class LensDistortion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter saturation = new FloatParameter();
    }

    public class Grain : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public class PostProcessProfile
    {
        private readonly List<PostProcessEffectSettings> m_settings = new List<PostProcessEffectSettings>();

        /// <summary>
        /// Adding a type twice keeps both here. Unity's post processing throws when that effect
        /// type is already in the profile.
        /// </summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var settings = new T();
            m_settings.Add(settings);
            return settings;
        }

        public bool TryGetSettings<T>(out T settings) where T : PostProcessEffectSettings
        {
            settings = m_settings.OfType<T>().FirstOrDefault();
            return settings != null;
        }
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }
}
