using UnityEngine;

/// <summary>
/// Plays the game's sounds. The SFX enums index the clip arrays, so each array follows its enum's
/// order.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    [Header("Clips")]
    [SerializeField] private AudioClip[] m_ambientClips;
    [SerializeField] private AudioClip[] m_clownClips;
    [SerializeField] private AudioClip[] m_casualClips;
    [SerializeField] private AudioClip[] m_playerClips;
    [SerializeField] private AudioClip m_sumClip;

    [Header("Sources")]
    [SerializeField] private AudioSource m_ambientSource;
    // Clown, casual and player voices, and the sum sound.
    [SerializeField] private AudioSource m_voiceSource;
    // Both loop, with their clip set on the source.
    [SerializeField] private AudioSource m_heartbeatSource;
    [SerializeField] private AudioSource m_clockSource;

    public void PlayAmbientOneShotSFX(AmbientSFXType _type, float _volume, float _pitch)
    {
        m_ambientSource.pitch = _pitch;
        m_ambientSource.PlayOneShot(m_ambientClips[(int)_type], _volume);
    }

    public void StopAmbientSFX()
    {
        m_ambientSource.Stop();
    }

    public void PlayClownSFX(ClownSFXType _type, float _volume)
    {
        m_voiceSource.PlayOneShot(m_clownClips[(int)_type], _volume);
    }

    public void PlayCasualSFX(CasualSFXType _type)
    {
        m_voiceSource.PlayOneShot(m_casualClips[(int)_type], 1f);
    }

    public void PlayPlayerSFX(PlayerSFXType _type, float _volume)
    {
        m_voiceSource.PlayOneShot(m_playerClips[(int)_type], _volume);
    }

    public void PlaySumSFX()
    {
        m_voiceSource.PlayOneShot(m_sumClip, 1f);
    }

    public void CalmHeartbeat()
    {
        // Back to the resting beat.
        m_heartbeatSource.pitch = 1f;
        if (!m_heartbeatSource.isPlaying) m_heartbeatSource.Play();
    }

    public void EnhanceHeartbeat()
    {
        m_heartbeatSource.pitch += 0.5f;
    }

    public void IncreaseHeartbeat()
    {
        m_heartbeatSource.pitch += 0.1f;
    }

    public void StopHeartbeat()
    {
        m_heartbeatSource.Stop();
    }

    public void StartClock()
    {
        m_clockSource.Play();
    }

    public void StopClock()
    {
        m_clockSource.Stop();
    }
}
