/*
 * Fires the casual's Laugh and Die animator triggers; only Laugh also plays a casual voice clip
 * through AudioManager.
 */
using UnityEngine;

/// <summary>
/// Drives the casual's Animator.
/// </summary>
public class CasualEvents : MonoBehaviour
{
    [SerializeField] private Animator m_animator;

    public void Laugh()
    {
        m_animator.SetTrigger("Laugh");
        AudioManager.Instance.PlayCasualSFX(CasualSFXType.Laugh);
    }

    public void Die()
    {
        m_animator.SetTrigger("Die");
    }
}
