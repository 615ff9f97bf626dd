/*
 * Shows and hides a UI panel through its CanvasGroup alpha, with an optional half-second DOTween
 * fade that runs on unscaled time. Each open or close kills the previous tween first, so
 * overlapping calls don't compete. A faded close deactivates the GameObject only when its fade
 * completes.
 */
using DG.Tweening;
using UnityEngine;

public class Panel : MonoBehaviour
{
    [SerializeField] private CanvasGroup m_canvasGroup;
    private Tweener m_canvasGroupTween;

    public virtual Panel OpenPanel(bool _fade)
    {
        gameObject.SetActive(true);

        if(m_canvasGroupTween != null)
            m_canvasGroupTween.Kill();

        if (_fade)
        {
            m_canvasGroup.alpha = 0f;
            m_canvasGroupTween = m_canvasGroup.DOFade(1f, 0.5f).SetUpdate(true);
        }
        else
            m_canvasGroup.alpha = 1f;

        return this;
    }

    public virtual Panel ClosePanel(bool _fade)
    {
        if(m_canvasGroupTween != null)
            m_canvasGroupTween.Kill();

        if (_fade)
        {
            m_canvasGroupTween = m_canvasGroup.DOFade(0, 0.5f).SetUpdate(true).OnComplete( ()=> gameObject.SetActive(false) );
        }
        else
        {
            m_canvasGroup.alpha = 0f;
            gameObject.SetActive(false);
        }

        return this;
    }

    public virtual void Init()
    {

    }
}
