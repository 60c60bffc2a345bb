/*
 * Runs the skins screen: a horizontal slider split into normal and pro sections, whose tab
 * highlight follows the slider's movement, and two sub-panels that replace the list, one to try a
 * skin and one to unlock it with rewarded ads. Progress is kept per skin in PlayerPrefs:
 * "AdWatchCount" plus the name counts ads watched, and the name plus "AdTime" holds the last watch
 * time as a DateTime binary. A skin unlocks when the count reaches its adWatchCount, and the next
 * ad is offered only after adWatchCooldown hours. The skin whose ad panel is open lives in
 * GameManager.tempAdSkin, which Update's countdown and OnSkinAdWatched both read.
 */
using DalraVo.TransportLayer;
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SkinsPanel : Panel
{
    public GameObject skinsScrollView;
    public GameObject skinsNextButton;
    public GameObject skinsPrevButton;
    public GameObject skinsExitButton;

    public GameObject trySkinPanel;
    public GameObject skinAdWaitingPanel;
    public GameObject skinAdReadyPanel;

    public GameObject watchSkinAdPanel;

    public GameObject skinsUIComponents;

    public RectTransform skinsSlider;
    public RectTransform canvas;

    public Sprite normalButtonSprite;
    public Sprite pressedButtonSprite;
    public Image normalSkinsButtonImage;
    public Image proSkinsButtonImage;

    /// <summary>
    /// Slider x that separates the normal section from the pro section.
    /// </summary>
    public float proSkinsAnchoredPosX;

    public Text skinAdCooldownText;
    public Text skinAdWatchProgressText;
    public Text skinAdWaitDescriptionText;
    public Text skinAdWatchCountText;
    public SkeletonGraphic skinAdPanelCharacterAnimation;

    private DateTime skinAdDateValue;
    private DateTime skinAdCheckDateValue;
    /// <summary>
    /// Last watch time and cooldown hours, kept between frames for Update's countdown.
    /// </summary>
    private DateTime tempAdDateTime;
    private DateTime tempAdCheckDateTime;
    private TimeSpan skinAdTimeDifference;
    private TimeSpan skinAdCheckTimeDifference;
    private long tempSkinAdTimeLong;
    private long tempSkinAdCheckTimeLong;
    private int tempAdAddedTime;
    private float lastSliderAnchoredPosX;

    private void OnEnable()
    {
    }

    private void Update()
    {
        // Only the direction of movement switches tabs. With a boundary of -800, moving right to
        // -700 highlights normal skins, and moving left to -900 highlights pro skins.
        if (lastSliderAnchoredPosX < skinsSlider.anchoredPosition.x)
        {
            if (skinsSlider.anchoredPosition.x > proSkinsAnchoredPosX)
            {
                normalSkinsButtonImage.sprite = pressedButtonSprite;
                proSkinsButtonImage.sprite = normalButtonSprite;
            }
        }
        else if (lastSliderAnchoredPosX > skinsSlider.anchoredPosition.x)
        {
            if (skinsSlider.anchoredPosition.x < proSkinsAnchoredPosX)
            {
                normalSkinsButtonImage.sprite = normalButtonSprite;
                proSkinsButtonImage.sprite = pressedButtonSprite;
            }
        }

        lastSliderAnchoredPosX = skinsSlider.anchoredPosition.x;

        // The countdown ticks only while its text is visible, which means the cooldown state is
        // showing.
        if (skinAdCooldownText != null && skinAdCooldownText.gameObject.activeInHierarchy)
        {
            if (DateTime.Compare(tempAdDateTime.AddHours(tempAdAddedTime), DateTime.Now) > 0)
            {
                skinAdTimeDifference = tempAdDateTime.AddHours(tempAdAddedTime) - DateTime.Now;
                // The remaining span is shown as a clock, for example 1 h 5 min 3 s as 01:05:03.
                skinAdCooldownText.text = new DateTime(skinAdTimeDifference.Ticks).ToString("HH:mm:ss");
            }
            else
            {
                // The cooldown is over, so rebuilding the panel switches it to the ready or
                // no-video state.
                GetSkinAdPanel(GameManager.Instance.tempAdSkin.skinName, GameManager.Instance.tempAdSkin.adWatchCount, GameManager.Instance.tempAdSkin);
            }
        }
    }

    public void SetForNonMobile()
    {
        // Shows the arrow buttons for paging through skins.
        skinsNextButton.SetActive(true);
        skinsPrevButton.SetActive(true);
    }

    public void ResetSlider()
    {
        // A zero-duration tween jumps straight to the normal section and highlights its tab.
        skinsSlider.DOAnchorPosX(0, 0);
        normalSkinsButtonImage.sprite = pressedButtonSprite;
        proSkinsButtonImage.sprite = normalButtonSprite;
    }

    public void SetSliderForNewSkins()
    {
        ResetSlider();
    }

    public void SlideToNormalSkins()
    {
        skinsSlider.DOAnchorPosX(0, 0.5f);
    }

    public void SlideToProSkins()
    {
        // Stops 20 units past the boundary, so Update's strict less-than check is true when the
        // slider arrives.
        skinsSlider.DOAnchorPosX(proSkinsAnchoredPosX - 20, 0.5f);
    }

    public void SlideToAnchoredPosX(float anchoredPosX)
    {
        skinsSlider.DOAnchorPosX(anchoredPosX, 1);
    }

    public void GetSkinAdPanel(string skinName, int watchCount, SkinController selectedSkin)
    {
        // Event names carry the skin's required ad count.
        AnalyticUtility.SendEvent("UI_Button_SkinScreen_WatchAd" + selectedSkin.adWatchCount, default(AnalyticPlatform));
        AnalyticUtility.LogUI_ButtonEvent("SkinScreen", "WatchAd" + selectedSkin.adWatchCount, String.Empty);
        StartCoroutine(SetSkinAdPanel(selectedSkin.skinName));
        // Shows progress as "(watched/required)", for example "(1/3)"; a missing count reads as 0.
        skinAdWatchCountText.text = "(" + PlayerPrefs.GetInt("AdWatchCount" + skinName) + "/" + watchCount + ")";
        // An empty string means no ad has been watched yet for this skin.
        if (PlayerPrefs.GetString(skinName + "AdTime") != string.Empty)
        {
            tempSkinAdTimeLong = Convert.ToInt64(PlayerPrefs.GetString(skinName + "AdTime"));
            skinAdDateValue = DateTime.FromBinary(tempSkinAdTimeLong);
            tempAdDateTime = skinAdDateValue;
            // Cached so Update counts down with the same cooldown.
            tempAdAddedTime = selectedSkin.adWatchCooldown;
            if (DateTime.Compare(tempAdDateTime.AddHours(selectedSkin.adWatchCooldown), DateTime.Now) > 0)
            {
                skinAdTimeDifference = tempAdDateTime.AddHours(selectedSkin.adWatchCooldown) - DateTime.Now;
                skinAdCooldownText.text = new DateTime(skinAdTimeDifference.Ticks).ToString("HH:mm:ss");
            }
        }

        // Offers an ad if none was ever watched or the cooldown has passed. The empty check
        // short-circuits, so a stale tempAdDateTime is not consulted then.
        if (PlayerPrefs.GetString(skinName + "AdTime") == string.Empty || DateTime.Compare(tempAdDateTime.AddHours(selectedSkin.adWatchCooldown), DateTime.Now) <= 0)
        {
            // Checks whether a rewarded video is loaded for the first configured ad unit.
            if (TransportLayer.AdManager.HasRewardedVideo(TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id))
            {
                skinAdWaitingPanel.SetActive(false);
                skinAdReadyPanel.SetActive(true);

                AnalyticUtility.SendEvent("UI_Popup_UnlockedSkinWithAdScreen_WatchAd" + selectedSkin.adWatchCount + "_AdsAvaliable", default(AnalyticPlatform));
                AnalyticUtility.LogUI_PopupEvent("UnlockedSkinWithAdScreenWatchAd" + selectedSkin.adWatchCount, "AdsAvaliable");
            }
            else
            {
                // No video is loaded, so the panel shows a message and hides the countdown.
                skinAdWaitingPanel.SetActive(true);
                skinAdReadyPanel.SetActive(false);
                skinAdCooldownText.gameObject.SetActive(false);
                skinAdWaitDescriptionText.text = "There is no video :(\nCheck back soon!";

                AnalyticUtility.SendEvent("UI_Popup_UnlockedSkinWithAdScreen_WatchAd" + selectedSkin.adWatchCount + "_NoAds", default(AnalyticPlatform));
                AnalyticUtility.LogUI_PopupEvent("UnlockedSkinWithAdScreenWatchAd" + selectedSkin.adWatchCount, "NoAds");
            }
        }
        else
        {
            // The cooldown is still running, so the panel shows the countdown that Update keeps
            // ticking.
            skinAdWaitingPanel.SetActive(true);
            skinAdReadyPanel.SetActive(false);
            skinAdCooldownText.gameObject.SetActive(true);
            skinAdWaitDescriptionText.text = "New video is coming in:";

            AnalyticUtility.SendEvent("UI_Popup_UnlockedSkinWithAdScreen_WatchAd" + selectedSkin.adWatchCount + "_Timer", default(AnalyticPlatform));
            AnalyticUtility.LogUI_PopupEvent("UnlockedSkinWithAdScreenWatchAd" + selectedSkin.adWatchCount, "Timer");
        }

        // Hides the skin list while the ad panel is open.
        skinsExitButton.SetActive(false);
        watchSkinAdPanel.SetActive(true);
        skinsScrollView.SetActive(false);
        skinsUIComponents.SetActive(false);

        // Stored last; Update and OnSkinAdWatched read it from here.
        GameManager.Instance.tempAdSkin = selectedSkin;
    }

    private IEnumerator SetSkinAdPanel(string skinName)
    {
        // The SkeletonGraphic may not have built its skeleton yet, so this waits for it. Applying
        // the setup pose after SetSkin refreshes the attachments.
        yield return new WaitWhile(() => skinAdPanelCharacterAnimation.Skeleton == null);
        skinAdPanelCharacterAnimation.Skeleton.SetSkin(skinName);
        skinAdPanelCharacterAnimation.Skeleton.SetToSetupPose();
    }

    public void CloseSkinAdPanel()
    {
        // Reverses GetSkinAdPanel's toggles and clears the pending ad skin.
        watchSkinAdPanel.SetActive(false);
        skinsScrollView.SetActive(true);
        skinsUIComponents.SetActive(true);
        skinsExitButton.SetActive(true);
        GameManager.Instance.tempAdSkin = null;
    }

    public IEnumerator OnSkinAdWatched()
    {
        // Counts this watched ad for the pending skin.
        PlayerPrefs.SetInt("AdWatchCount" + GameManager.Instance.tempAdSkin.skinName, PlayerPrefs.GetInt("AdWatchCount" + GameManager.Instance.tempAdSkin.skinName) + 1);
        if (PlayerPrefs.GetInt("AdWatchCount" + GameManager.Instance.tempAdSkin.skinName) >= GameManager.Instance.tempAdSkin.adWatchCount)
        {
            // Waits for the unlock screen, then closes the ad panel. CloseSkinAdPanel clears
            // tempAdSkin, so the check below receives null in this branch.
            yield return UIManager.Instance.skinUnlockPanel.SetSkinUnlockScreen(GameManager.Instance.tempAdSkin);
            CloseSkinAdPanel();
            GameManager.Instance.CheckUnlockedSkin();
            UIManager.Instance.ReturnToPreviousPanel();
        }
        else
        {
            // Saves now as the start of the cooldown, then rebuilds the panel to show the
            // countdown.
            PlayerPrefs.SetString(GameManager.Instance.tempAdSkin.skinName + "AdTime", DateTime.Now.ToBinary().ToString());
            GetSkinAdPanel(GameManager.Instance.tempAdSkin.skinName, GameManager.Instance.tempAdSkin.adWatchCount, GameManager.Instance.tempAdSkin);
        }

        CheckForRewardLoad(GameManager.Instance.tempAdSkin);
        // An ad panel that stays open keeps its skin for Update's countdown.
        if (!watchSkinAdPanel.activeSelf) GameManager.Instance.tempAdSkin = null;
    }

    private void CheckForRewardLoad(SkinController exludingCheckSkin)
    {
        // For every other locked ad skin with a saved time, computes the time left using the given
        // skin's cooldown hours. A null skin skips them all.
        for (int a = 0; a < GameManager.Instance.adSkinsList.Count; a++)
        {
            if (exludingCheckSkin != null && GameManager.Instance.adSkinsList[a] != exludingCheckSkin && GameManager.Instance.adSkinsList[a].isLocked)
            {
                if (PlayerPrefs.GetString(GameManager.Instance.adSkinsList[a].skinName + "AdTime") != string.Empty)
                {
                    tempSkinAdCheckTimeLong = Convert.ToInt64(PlayerPrefs.GetString(GameManager.Instance.adSkinsList[a].skinName + "AdTime"));
                    skinAdCheckDateValue = DateTime.FromBinary(tempSkinAdCheckTimeLong);
                    tempAdCheckDateTime = skinAdCheckDateValue;
                    if (DateTime.Compare(tempAdCheckDateTime.AddHours(exludingCheckSkin.adWatchCooldown), DateTime.Now) > 0)
                    {
                        skinAdCheckTimeDifference = tempAdCheckDateTime.AddHours(exludingCheckSkin.adWatchCooldown) - DateTime.Now;
                    }
                }
            }
        }
    }

    public void OpenTrySkinPanel(SkinController tryingSkin)
    {
        // Stores the skin the next game will start with.
        GameManager.Instance.trySkin = tryingSkin;
        skinsExitButton.SetActive(false);
        skinsScrollView.SetActive(false);
        skinsUIComponents.SetActive(false);
        trySkinPanel.SetActive(true);

        AnalyticUtility.SendEvent("UI_Button_SkinScreen_Try_" + tryingSkin.header, default(AnalyticPlatform));
        AnalyticUtility.LogUI_ButtonEvent("SkinScreen", "Try", tryingSkin.header);
    }

    public void CloseTrySkinPanel()
    {
        // Restores the list hidden by OpenTrySkinPanel.
        skinsScrollView.SetActive(true);
        skinsUIComponents.SetActive(true);
        skinsExitButton.SetActive(true);
        trySkinPanel.SetActive(false);
    }

    public void TrySkinGameStarter()
    {
        // Restores the skins screen before starting the game with the stored try skin.
        CloseTrySkinPanel();
        skinsScrollView.SetActive(true);
        skinsUIComponents.SetActive(true);
        skinsExitButton.SetActive(true);
        trySkinPanel.SetActive(false);
        GameManager.Instance.StartGame();
    }
}
