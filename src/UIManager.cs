using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one panel at a time, with popups opened over it. Replaced panels are remembered so that
/// ReturnToPreviousPanel can go back to them.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager Instance;

    public List<Panel> panels = new List<Panel>();

    public GamePanel gamePanel;
    public DeadPanel deadPanel;
    public SkinsPanel skinsPanel;
    public SkinUnlockPanel skinUnlockPanel;
    public TutorialPanel tutorialPanel;

    Dictionary<Panel.Type, Panel> panelsByType = new Dictionary<Panel.Type, Panel>();
    Panel currentPanel;
    List<Panel> popups = new List<Panel>();
    Stack<Panel> previousPanels = new Stack<Panel>();

    private void Awake()
    {
        Instance = this;

        foreach (Panel panel in panels)
        {
            panelsByType[panel.panelType] = panel;
            panel.gameObject.SetActive(false);
        }

        if (!Application.isMobilePlatform)
        {
            deadPanel.SetForNonMobile();
            skinsPanel.SetForNonMobile();
        }

        ShowPanel(Panel.Type.First, false, false);
    }

    /// <summary>
    /// A popup, or a panel that is always a popup, opens over the current panel, with its filter
    /// when asked; any other panel replaces the current one and closes the popups.
    /// </summary>
    public void ShowPanel(Panel.Type type, bool isPopup, bool showFilter)
    {
        Panel panel = panelsByType[type];

        if (isPopup || panel.isAlwaysPopup)
        {
            panel.isCurrentlyPopup = true;
            panel.filterImage.SetActive(showFilter);
            popups.Remove(panel);
            popups.Add(panel);
            panel.gameObject.SetActive(true);
        }
        else
        {
            while (popups.Count > 0) ClosePopup();

            if (currentPanel != null)
            {
                previousPanels.Push(currentPanel);
                HidePanel(currentPanel);
            }
            currentPanel = panel;
            panel.isCurrentlyPopup = false;
            panel.gameObject.SetActive(true);
        }

        if (type == Panel.Type.Tutorial)
        {
            tutorialPanel.RestartTutorialVideo();
            tutorialPanel.StartCoroutine(tutorialPanel.ChangeTutorialTextCoroutine());
        }
    }

    /// <summary>
    /// Closes the top popup, or else brings back the panel that the current one replaced.
    /// </summary>
    public void ReturnToPreviousPanel()
    {
        if (popups.Count > 0)
        {
            ClosePopup();
        }
        else if (previousPanels.Count > 0)
        {
            HidePanel(currentPanel);
            currentPanel = previousPanels.Pop();
            currentPanel.gameObject.SetActive(true);
        }
    }

    public void ReturnToPreviousPanelWithDelay(float delay)
    {
        StartCoroutine(ReturnToPreviousPanelCoroutine(delay));
    }

    IEnumerator ReturnToPreviousPanelCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        ReturnToPreviousPanel();
    }

    public Panel.Type GetCurrentPanelType()
    {
        if (popups.Count > 0) return popups[popups.Count - 1].panelType;
        return currentPanel != null ? currentPanel.panelType : Panel.Type.None;
    }

    void ClosePopup()
    {
        Panel popup = popups[popups.Count - 1];
        popups.RemoveAt(popups.Count - 1);
        popup.isCurrentlyPopup = false;
        popup.filterImage.SetActive(false);
        HidePanel(popup);
    }

    void HidePanel(Panel panel)
    {
        panel.gameObject.SetActive(false);

        if (panel == tutorialPanel)
        {
            tutorialPanel.StopTutorialVideo();
        }
        else if (panel == skinUnlockPanel)
        {
            GameManager.Instance.unlockedSkinList.RemoveAll(x => x.backgroundWithBody == skinUnlockPanel.unlockedSkinBackgroundImage.sprite);
            skinUnlockPanel.ResetSkinUnlockScreen();
        }
        else if (panel == skinsPanel && !GameManager.Instance.isInTryMode)
        {
            // Only TrySkinGameStarter, which starts the round before this panel closes, wears the
            // try skin.
            GameManager.Instance.trySkin = null;
        }
    }
}
