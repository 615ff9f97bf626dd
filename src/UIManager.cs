using UnityEngine;

/// <summary>
/// Holds the panels and opens or closes them by type for any caller.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    // In PanelType order, so the enum indexes them.
    [SerializeField] private Panel[] m_panels;

    public override void Awake()
    {
        base.Awake();

        foreach (Panel _panel in m_panels)
        {
            _panel.Init();
            _panel.ClosePanel(false);
        }
    }

    public static Panel OpenPanel(PanelType _panelType, bool _fade)
    {
        return Instance.m_panels[(int)_panelType].OpenPanel(_fade);
    }

    public static Panel ClosePanel(PanelType _panelType, bool _fade)
    {
        return Instance.m_panels[(int)_panelType].ClosePanel(_fade);
    }
}
