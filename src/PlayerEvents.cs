using UnityEngine;

/// <summary>
/// Drives the player's Animator. The throw clip's animation event calls GameManager.DiceThrown.
/// </summary>
public class PlayerEvents : MonoBehaviour
{
    [SerializeField] private Animator m_animator;

    public void ThrowDice()
    {
        m_animator.SetTrigger("ThrowDice");
    }
}
