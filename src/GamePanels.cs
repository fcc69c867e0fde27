/*
 * Tracks opened panels as a stack, so Escape closes them newest first. Escape goes to OnBack
 * subscribers if there are any, otherwise to PreviousPanel. With nothing open, PreviousPanel opens
 * the quit panel and pushes it too. ToggleBlock suspends Escape handling entirely.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePanels : MonoBehaviour
{
    [SerializeField] private GameObject m_quitPanel;

    private List<GameObject> m_panelHistory = new List<GameObject>();

    private bool blocked;

    public int PanelCount
    {
        get { return m_panelHistory.Count; }
    }

    public delegate void BackAction();

    /// <summary>
    /// While anything subscribes, Escape no longer pops panels on its own.
    /// </summary>
    public event BackAction OnBack;

    public void ToggleBlock(bool value)
    {
        GameManager.Instance.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
        blocked = value;
    }
    
    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(blocked) return;
            
            if(OnBack != null)
            {
                OnBack();
            }
            else
            {
                PreviousPanel();
            }
        }
    }

    public void OpenPanel(GameObject panel)
    {
        GameManager.Instance.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
        panel.SetActive(true); 
        
        // Opening the same panel twice pushes it twice.
        m_panelHistory.Add(panel);
    }

    public void PreviousPanel()
    {
        GameManager.Instance.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
        if (m_panelHistory.Count > 0)
        {
            m_panelHistory[m_panelHistory.Count - 1].SetActive(false);
            m_panelHistory.RemoveAt(m_panelHistory.Count - 1);
        }
        else
        {
            OpenPanel(m_quitPanel);
        }
    }

    public void CloseAllPanel()
    {
        GameManager.Instance.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
        foreach (GameObject item in m_panelHistory)
        {
            item.SetActive(false);
        }
        
        // Emptying the stack means the next Escape shows the quit panel.
        m_panelHistory.Clear();
    }
}
