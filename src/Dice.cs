using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// One thrown die. It shows its sign, rolls, and reports its face to GameManager.
/// </summary>
public class Dice : MonoBehaviour
{
    [SerializeField] private TextMeshPro m_textMeshFace;
    private string m_sign;

    public void Init(bool _isPositive)
    {
        m_sign = _isPositive ? "+" : "-";
        m_textMeshFace.text = m_sign;
    }

    public void ThrowDice()
    {
        StartCoroutine(RollCR());
    }

    private IEnumerator RollCR()
    {
        AudioManager.Instance.PlayAmbientOneShotSFX(AmbientSFXType.DiceHit, 1f, 1f);

        yield return new WaitForSeconds(1f);

        // The int overload excludes the upper bound, so the face is 1 to 6.
        int _face = Random.Range(1, 7);
        m_textMeshFace.text = m_sign + _face.ToString();

        AudioManager.Instance.PlayAmbientOneShotSFX(AmbientSFXType.DiceStop, 1f, 1f);

        GameManager.Instance.RecordDice(_face);
    }
}
