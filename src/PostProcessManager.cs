/*
 * Drives looping post-process effects on one volume's profile. Start caches the Vignette,
 * LensDistortion, ColorGrading and Grain settings from the profile. Each public method then tweens
 * one parameter to a target over 0.5 seconds. When that tween finishes, the method starts an
 * endless yoyo between the target and a slightly higher value.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using DG.Tweening;

public class PostProcessManager : Singleton<PostProcessManager>
{
    [SerializeField] private PostProcessVolume m_postProcessVolume;
    private PostProcessProfile m_postProcessProfile;

    //Effects
    private Vignette m_vignette;
    private LensDistortion m_lensDistortion;
    private ColorGrading m_colorGrading;
    private Grain m_grain;

    private void Start()
    {
        m_postProcessProfile = m_postProcessVolume.profile;

        // TryGetSettings yields null when the profile lacks an effect, and the methods below
        // dereference these fields, so the profile needs all four.
        m_postProcessProfile.TryGetSettings<Vignette>(out m_vignette);
        m_postProcessProfile.TryGetSettings<LensDistortion>(out m_lensDistortion);
        m_postProcessProfile.TryGetSettings<ColorGrading>(out m_colorGrading);
        m_postProcessProfile.TryGetSettings<Grain>(out m_grain);
    }

    public void SaturationEffect()
    {
        // The saturation, grain and vignette methods all zero the vignette first; the lens method
        // resets its own intensity instead.
        m_vignette.intensity.value = 0;

        DOTween.To(() => m_colorGrading.saturation.value, x => m_colorGrading.saturation.value = x, 0.36f, 0.5f).OnComplete(()=> 
        {
            // SetLoops(-1, Yoyo) runs the 1.5-second ease forward and back indefinitely, here
            // between 0.36 and 0.41.
            DOTween.Sequence().Append(DOTween.To(() => m_colorGrading.saturation.value, x => m_colorGrading.saturation.value = x, 0.41f, 1.5f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Yoyo);
        });
    }

    public void GrainEffect()
    {
        m_vignette.intensity.value = 0;

        DOTween.To(() => m_grain.intensity.value, x => m_grain.intensity.value = x, 0.36f, 0.5f).OnComplete(() => 
        {
            DOTween.Sequence().Append(DOTween.To(() => m_grain.intensity.value, x => m_grain.intensity.value = x, 0.41f, 1.5f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Yoyo);
        });

    }

    public void VignetteEffect()
    {
        m_vignette.intensity.value = 0;

        DOTween.To(() => m_vignette.intensity.value, x => m_vignette.intensity.value = x, 0.5f, 0.5f).OnComplete(() => 
        {
            // The vignette rises from 0 to 0.5, then swings between 0.5 and 0.55.
            DOTween.Sequence().Append(DOTween.To(() => m_vignette.intensity.value, x => m_vignette.intensity.value = x, 0.55f, 1.5f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Yoyo);
        });
    }

    public void LensDistortionEffect()
    {
        m_lensDistortion.intensity.value = 0;

        DOTween.To(() => m_lensDistortion.intensity.value, x => m_lensDistortion.intensity.value = x, 0.36f, 0.5f).OnComplete(() => 
        {
            DOTween.Sequence().Append(DOTween.To(() => m_lensDistortion.intensity.value, x => m_lensDistortion.intensity.value = x, 0.41f, 1.5f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Yoyo);
        });
    }
}
