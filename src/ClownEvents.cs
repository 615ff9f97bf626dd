/*
 * Turns calls from other code into clown Animator parameters: Clap is a bool that stays set from
 * StartClap until EndClap, and the rest are one-shot triggers. Only StartClap plays a sound, the
 * clap clip at full volume.
 */
using UnityEngine;

/// <summary>
/// Drives the clown's Animator. The clips' animation events call back into GameManager.
/// </summary>
public class ClownEvents : MonoBehaviour
{
    [SerializeField] private Animator m_animator;

    public void StartClap()
    {
        m_animator.SetBool("Clap", true);
        AudioManager.Instance.PlayClownSFX(ClownSFXType.Clap, 1f);
    }

    public void EndClap()
    {
        m_animator.SetBool("Clap", false);
    }

    public void ShootCasual()
    {
        m_animator.SetTrigger("ShootCasual");
    }

    public void Threaten()
    {
        m_animator.SetTrigger("Threaten");
    }

    public void Play()
    {
        m_animator.SetTrigger("Play");
    }

    public void ShootPlayer()
    {
        m_animator.SetTrigger("ShootPlayer");
    }

    public void Disbelief()
    {
        m_animator.SetTrigger("Disbelief");
    }
}
