/*
 * Drives the screen shown after the player dies. It fills score texts from SaveManager state and
 * shows one social button picked by id. It also runs a free skin piece button whose availability
 * Update recomputes from a saved timestamp and cooldown. Pressing it checks connectivity and
 * rewarded-ad readiness, or shows a fading error popup. GainRandomNewSkinPiece then picks a locked
 * skin and an unfound piece, saves it, and slides in a notification built from the
 * NotificationDetails stored by PrepareSkinNotification. SetForNonMobile must run before the score
 * writers, because it repoints the text fields they write to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class DeadPanel : Panel
{
    public GameObject defaultPlayButton;
    public GameObject rateButton;
    public GameObject shareGameButton;
    public GameObject facebookLikeButton;
    public GameObject twitterLikeButton;
    public GameObject youtubeButton;
    public GameObject instagramButton;
    public GameObject socialLeaderboardButton;
    public GameObject crossPromotionPanel;
    public GameObject skinsButtonNewIcon;
    public GameObject matchResults;
    public GameObject matchResultsWeb;

    public Text lastKillText;
    public Text lastPlayerScoreText;
    public Text lastSurviveTimeText;
    public Text lastMaxComboText;
    
    public Text bestKillText;
    public Text bestPlayerScoreText;
    public Text bestSurviveTimeText;
    public Text bestMaxComboText;
    
    public Text lastKillTextWeb;
    public Text lastPlayerScoreTextWeb;
    public Text lastSurviveTimeTextWeb;
    public Text lastMaxComboTextWeb;
    
    public Text bestKillTextWeb;
    public Text bestPlayerScoreTextWeb;
    public Text bestSurviveTimeTextWeb;
    public Text bestMaxComboTextWeb;

    public Spine.Unity.SkeletonGraphic skinButtonAnimation;

    /// <summary>
    /// Created on first use in ShowRandomLockedSocialButton and cleared on later calls rather than
    /// reallocated.
    /// </summary>
    private List<int> lockedSocialIds;
    /// <summary>
    /// Social ids: facebookId defaults to 0, so the four ids are 0 to 3. totalSocialCount, 4, is
    /// the exclusive upper bound for the random pick in ShowRandomSocialButton, so every possible
    /// draw matches a button.
    /// </summary>
    private int twitterId = 1;
    private int facebookId;
    private int youtubeId = 2;
    private int instagramId = 3;
    private int totalSocialCount = 4;

    public GameObject freeSkinPieceButtonDisabledImage;
    public Text freeSkinPieceCooldownText;
    /// <summary>
    /// While true, Update skips the cooldown check. Only SetFreeSkinPieceButton(false) clears it,
    /// which happens in Start and after a piece is granted.
    /// </summary>
    private bool isAvaliableFreeSkinPiece;
    private System.TimeSpan timeDifference;
    public Spine.Unity.SkeletonGraphic freeSkinPieceSkeletonGraphic;
    public Button freeSkinPieceButton;
    /// <summary>
    /// Created once in Awake and reused on every loop of FreeSkinPieceButtonCoroutine.
    /// </summary>
    private WaitForSeconds freeSkinPieceButtonInitialWFS;
    private WaitForSeconds freeSkinPieceButtonWaitWFS;

    public RectTransform skinPieceNotification;
    public Text pieceCountText;
    public Image skinNotificationImage;
    private List<Image> skinNotificationPiecesList = new List<Image>();
    private UnityEngine.UI.GridLayoutGroup skinPieceGridLayout;
    private RectTransform skinNotificationImageRectTransform;
    /// <summary>
    /// The X captured in Awake is where the notification returns to after sliding to 0.
    /// </summary>
    private float skinPieceNotificationFirstAnchoredPosX;

    public GameObject errorPopup;
    public Image errorPopupBackground;
    public Image errorPopupIcon;
    public Text errorPopupText;
    private Color tempColor;
    /// <summary>
    /// Holds whichever sequence of the error popup is running, fade-in or later fade-out, so a new
    /// ShowErrorPopup call can kill it.
    /// </summary>
    private Sequence errorPopupSequence;
    private float errorPopupFadeTime = 0.3f;
    private float errorPopupWaitTime = 2f;

    /// <summary>
    /// Gathers what SkinNotificationAnim needs from a SkinController. The array and list fields
    /// hold references to the skin's own collections.
    /// </summary>
    public class NotificationDetails
    {
        public string skinName;
        public string header;
        public Sprite unlockedSprite;

        public bool[] skinPieceArray;
        public List<Sprite> skinPiecesSpriteList = new List<Sprite>();
    }

    private NotificationDetails tempNotificationDetails;
    private float popupSlideTime = 0.5f;
    private float popupWaitTime  = 3f;
    private int totalSkinPieceCount;
    private int foundSkinPieceCount;
    public GameObject deadPanelTitle;

    private RectTransform skinPiecePopupImageRectTransform;


    private void Awake ()
    {
        // Caches layout objects and builds the piece image list from the children in order, so
        // child i stands for piece i in SkinNotificationAnim.
        skinPieceNotificationFirstAnchoredPosX = skinPieceNotification.anchoredPosition.x;
        skinPieceGridLayout = skinNotificationImage.GetComponent<UnityEngine.UI.GridLayoutGroup>();
        skinNotificationImageRectTransform = skinNotificationImage.GetComponent<RectTransform>();

        freeSkinPieceButtonInitialWFS = new WaitForSeconds(0.5f);
        freeSkinPieceButtonWaitWFS = new WaitForSeconds(2.5f);

        for (int i = 0; i < skinNotificationImage.transform.childCount; i++)
        {
            skinNotificationPiecesList.Add(skinNotificationImage.transform.GetChild(i).GetComponent<Image>());
        }
    }

    private void OnEnable () 
    {
        // Shows the free piece button only while some gacha skin is still locked. The pop-out loop
        // starts only when the button is visible, and Unity stops it when this object is disabled.
        freeSkinPieceButton.gameObject.SetActive(CanShowFreeSkinPieceButton());
        errorPopup.SetActive(false);
        if (freeSkinPieceButton.gameObject.activeSelf)
            StartCoroutine(FreeSkinPieceButtonCoroutine());
    }

    private void OnDisable()
    {
        // Clears the Spine tracks and resets the pose, so the next enable starts the pop-out
        // animation from a clean state.
        if (freeSkinPieceButton.gameObject.activeSelf)
        {
            freeSkinPieceSkeletonGraphic.AnimationState.ClearTracks ();
            freeSkinPieceSkeletonGraphic.Skeleton.SetToSetupPose ();
        }
    }

    void Start () 
    {
        // Starts unavailable; Update then decides each frame whether the cooldown has passed.
        SetFreeSkinPieceButton(false);
    }

    private void Update () 
    {
        // An empty saved time means a piece was never claimed, so the button is available at once.
        // Otherwise it becomes available when last time plus freeSkinPieceCooldown hours is at or
        // before now. Example: cooldown 4, claimed at 10:00, now 12:30, so 13:30:00 minus now
        // gives a remaining span that the text shows as "01:30:00".
        if (!isAvaliableFreeSkinPiece)
        {
            if (freeSkinPieceButton.gameObject.activeSelf)
            {
                if (string.IsNullOrEmpty(SaveManager.Instance.state.freeSkinPieceLastTime))
                {
                    SetFreeSkinPieceButton(true);
                }
                else if (DateTime.Compare(SaveManager.Instance.GetFreeSkinPieceLastTime().AddHours(GameManager.Instance.freeSkinPieceCooldown), System.DateTime.Now) <= 0)
                {
                    SetFreeSkinPieceButton(true);
                }
                else
                {
                    timeDifference = SaveManager.Instance.GetFreeSkinPieceLastTime().AddHours(GameManager.Instance.freeSkinPieceCooldown) - System.DateTime.Now;
                    freeSkinPieceCooldownText.text = (new DateTime(timeDifference.Ticks)).ToString("HH:mm:ss");
                }
            }
        }
    }

    private IEnumerator FreeSkinPieceButtonCoroutine()
    {
        // Waits 0.5 s, then replays "popOut" once every 2.5 s until the coroutine is stopped.
        yield return freeSkinPieceButtonInitialWFS;
        while (true)
        {
            freeSkinPieceSkeletonGraphic.AnimationState.SetAnimation (0, "popOut", false);
            yield return freeSkinPieceButtonWaitWFS;
        }
    }

    private bool CanShowFreeSkinPieceButton () 
    {
        // True as soon as one locked gacha skin is found; false for an empty list.
        for (int i = 0; i < GameManager.Instance.gatchaSkinsList.Count; i++)
        {
            if (GameManager.Instance.gatchaSkinsList[i].isLocked)
            {
                return true;
            }
        }

        return false;
    }

    public void CheckSocialButtons () 
    {           
        // Uses the id stored in save state; an id matching no button falls back to Facebook
        // through ShowSocialButtonWithId.
        ShowSocialButtonWithId (SaveManager.Instance.state.socialButtonNextId);
    } 

    /// Shows a social button which is not liked/followed/subscribed yet, randomly
    public void ShowRandomLockedSocialButton () 
    {
        // Collects the ids of services not yet followed, in the order YouTube, Instagram,
        // Facebook, Twitter. Example: only Instagram and Twitter pending gives [3, 1], and
        // Random.Range(0, 2) picks index 0 or 1. If all four are done, any of the four is shown.
        if (lockedSocialIds == null) 
            lockedSocialIds = new List<int> (totalSocialCount);
        else
            lockedSocialIds.Clear ();

        if (!SaveManager.Instance.state.youtubeSubscribed)
            lockedSocialIds.Add (youtubeId);

        if (!SaveManager.Instance.state.instagramFollowed)
            lockedSocialIds.Add (instagramId);

        if (!SaveManager.Instance.state.facebookLiked)
            lockedSocialIds.Add (facebookId);

        if (!SaveManager.Instance.state.twitterFollowed)
            lockedSocialIds.Add (twitterId);

        if (lockedSocialIds.Count > 0) 
            ShowSocialButtonWithId (lockedSocialIds [UnityEngine.Random.Range (0, lockedSocialIds.Count)]);
        else 
            ShowRandomSocialButton ();
    }

    public void ShowRandomSocialButton () 
    {        
        // The integer Random.Range excludes its maximum, so this yields 0 to 3.
        ShowSocialButtonWithId (UnityEngine.Random.Range (0, totalSocialCount));
    }

    public void ShowSocialButtonWithId (int id) 
    {
        // facebookId is 0 and is tested first. Any id outside 0 to 3 also lands on the Facebook
        // button.
        if (id == facebookId)
            SwitchToFacebookButton ();
        else if (id == twitterId)
            SwitchToTwitterButton ();
        else if (id == youtubeId)
            SwitchToYoutubeButton (); 
        else if (id == instagramId)
            SwitchToInstagramButton (); 
        else
            SwitchToFacebookButton ();
    }

    public void EnableDefaultPlayButton ()
    {
        defaultPlayButton.SetActive (true);
    }

    public void EnableRateButton () 
    {
        rateButton.SetActive (true);
    }

    public void DisableRateButton () 
    {
        rateButton.SetActive (false);
    }

    public void EnableShareButton () 
    {
        shareGameButton.SetActive (true);
    }

    public void DisableShareButton () 
    {
        shareGameButton.SetActive (false);
    }

    public void SwitchToFacebookButton ()
    {        
        // Each Switch method leaves exactly one of the four social buttons active.
        facebookLikeButton.SetActive (true);
        twitterLikeButton.SetActive (false);
        youtubeButton.SetActive (false);
        instagramButton.SetActive (false);
    }

    public void SwitchToTwitterButton () 
    {
        facebookLikeButton.SetActive (false);
        twitterLikeButton.SetActive (true);
        youtubeButton.SetActive (false);
        instagramButton.SetActive (false);
    }

    public void SwitchToYoutubeButton()
    {
        facebookLikeButton.SetActive(false);
        twitterLikeButton.SetActive(false);
        youtubeButton.SetActive(true);
        instagramButton.SetActive(false);
    }

    public void SwitchToInstagramButton()
    {
        facebookLikeButton.SetActive(false);
        twitterLikeButton.SetActive(false);
        youtubeButton.SetActive(false);
        instagramButton.SetActive(true);
    }

    /// <summary>
    /// Hides the mobile-only panels and buttons and swaps in the web result layout. It then
    /// reassigns the eight score text fields to their web counterparts, so later WriteLastScores
    /// and WriteBestScores calls fill the web texts. The mobile text references are not kept after
    /// this.
    /// </summary>
    public void SetForNonMobile () 
    {
        matchResults.SetActive(false);
        matchResultsWeb.SetActive(true);
        facebookLikeButton.SetActive (false);
        twitterLikeButton.SetActive (false);
        youtubeButton.SetActive (false);
        instagramButton.SetActive (false);
        crossPromotionPanel.SetActive (false);
        deadPanelTitle.SetActive (false);
        DisableRateButton ();
        DisableShareButton ();

        lastKillText = lastKillTextWeb;
        lastPlayerScoreText = lastPlayerScoreTextWeb;
        lastSurviveTimeText = lastSurviveTimeTextWeb;
        lastMaxComboText = lastMaxComboTextWeb;
        
        bestKillText = bestKillTextWeb;
        bestPlayerScoreText = bestPlayerScoreTextWeb;
        bestSurviveTimeText = bestSurviveTimeTextWeb;
        bestMaxComboText = bestMaxComboTextWeb;
    }

    public void SetNewIconOnSkinsButton () 
    {
        skinsButtonNewIcon.SetActive (true);
    }

    public void WriteLastScores () 
    {
        // Concatenating with string.Empty turns the numbers into text. Example: lastSurviveTime 42
        // shows "42s" and lastMaxCombo 5 shows "x5".
        lastKillText.text = string.Empty + SaveManager.Instance.state.lastKill;
        lastPlayerScoreText.text = string.Empty + SaveManager.Instance.state.lastScore;
        lastSurviveTimeText.text = string.Empty + SaveManager.Instance.state.lastSurviveTime + "s";
        lastMaxComboText.text = "x" + SaveManager.Instance.state.lastMaxCombo;
    }

    public void WriteBestScores () 
    {
        bestKillText.text = string.Empty + SaveManager.Instance.state.bestKill;
        bestPlayerScoreText.text = string.Empty + SaveManager.Instance.state.bestScore;
        bestSurviveTimeText.text = string.Empty + SaveManager.Instance.state.bestSurviveTime + "s";
        bestMaxComboText.text = "x" + SaveManager.Instance.state.bestMaxCombo;
    }

    public IEnumerator SetSkinButtonAnimation ()
    {
        // Waits until the Spine skeleton exists. If the equipped skin name is one of the default
        // skins, it shows the default skin at defaultSkinId instead of the equipped name.
        // SetToSetupPose after SetSkin resets the bones and slots before "idle" loops on track 0.
        yield return new WaitWhile(()=> skinButtonAnimation.Skeleton == null);
        if (GameManager.Instance.defaultSkinNameList.Contains(SaveManager.Instance.state.equippedSkinName))
        {
            skinButtonAnimation.Skeleton.SetSkin (GameManager.Instance.defaultSkinNameList[SaveManager.Instance.state.defaultSkinId]);
        }
        else
        {
            skinButtonAnimation.Skeleton.SetSkin (SaveManager.Instance.state.equippedSkinName);
        }
        skinButtonAnimation.Skeleton.SetToSetupPose ();
        skinButtonAnimation.AnimationState.SetAnimation(0, "idle", true);
    }

    private void ShowErrorPopup(string text)
    {
        // Killing the running sequence lets a new message restart the popup instead of overlapping
        // an earlier fade.
        if(errorPopupSequence != null)
            errorPopupSequence.Kill();

        errorPopupText.text = text;

        // Sets alpha to 0 on all three graphics before activation, so the popup fades in rather
        // than flashing at full opacity.
        tempColor = errorPopupBackground.color;
        tempColor.a = 0;
        errorPopupBackground.color = tempColor;
        
        tempColor = errorPopupIcon.color;
        tempColor.a = 0;
        errorPopupIcon.color = tempColor;
        
        tempColor = errorPopupText.color;
        tempColor.a = 0;
        errorPopupText.color = tempColor;
        
        errorPopup.SetActive(true);

        // Fades in over errorPopupFadeTime. On completion, a second sequence replaces the stored
        // one: it waits errorPopupWaitTime, fades out, and deactivates the popup. With the
        // defaults, the popup is visible for about 2.6 s in all.
        errorPopupSequence = DOTween.Sequence()
            .Append(errorPopupBackground.DOFade(1, errorPopupFadeTime))
            .Join(errorPopupIcon.DOFade(1, errorPopupFadeTime))
            .Join(errorPopupText.DOFade(1, errorPopupFadeTime))
            .OnComplete(() => {
                
                errorPopupSequence = DOTween.Sequence()
                    .Append(errorPopupBackground.DOFade(0, errorPopupFadeTime))
                    .Join(errorPopupIcon.DOFade(0, errorPopupFadeTime))
                    .Join(errorPopupText.DOFade(0, errorPopupFadeTime))
                    .SetDelay(errorPopupWaitTime)
                    .OnComplete(() =>
                    {
                        errorPopup.SetActive(false);
                    });
        });
    }

    public void WatchFreeSkinPieceAd()
    {
        // Checks the internet flag first, then whether the first rewarded ad unit has a video
        // ready. Each failure shows its own error popup. On success it locks the UI, schedules a
        // return to the previous panel, and requests the ad tagged "freeSkinPiece".
        if (GameManager.Instance.hasInternetConnection)
        {
            if (DalraVo.TransportLayer.TransportLayer.AdManager.HasRewardedVideo (DalraVo.TransportLayer.TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id))
            {
                UIManager.Instance.ShowPanel(Panel.Type.LockUI, false, false);
                UIManager.Instance.ReturnToPreviousPanelWithDelay(2);
                GameManager.Instance.ShowIncentivizedAd("freeSkinPiece");
            }
            else
            {
                ShowErrorPopup("Failed to Load!");
            }
        }
        else
        {
            ShowErrorPopup("No Internet Connection!");
        }
    }

    private void SetFreeSkinPieceButton(bool isAvaliable)
    {
        // Keeps the flag, button interactivity, disabled overlay and Spine graphic in step; Update
        // reads the flag to decide whether to keep counting down.
        if (isAvaliable)
        {
            isAvaliableFreeSkinPiece = true;
            freeSkinPieceButton.interactable = true;
            freeSkinPieceButtonDisabledImage.SetActive(false);
            freeSkinPieceSkeletonGraphic.enabled = true;
        }
        else
        {
            isAvaliableFreeSkinPiece = false;
            freeSkinPieceButton.interactable = false;
            freeSkinPieceButtonDisabledImage.SetActive(true);
            freeSkinPieceSkeletonGraphic.enabled = false;
        }
    }

    public void GainRandomNewSkinPiece ()
    {
        // Rerolls the skin index until it finds a locked skin. After 201 rerolls it falls back to
        // a scan that keeps the last locked index. If no skin is locked, the last random index
        // stays in use.
        int newSkinIndex = GameManager.Instance.ChooseRandomGatchaSkinIndex(GameManager.Instance.gatchaSkinRarityArray);
        int tryCount = 0;
        while(!GameManager.Instance.gatchaSkinsList[newSkinIndex].isLocked)
        {
            if (tryCount > 200)
            {
                for(int i = 0; i < GameManager.Instance.gatchaSkinsList.Count; i++)
                {
                    if (GameManager.Instance.gatchaSkinsList[i].isLocked)
                        newSkinIndex = i;
                }
                break;
            }
            tryCount++;
            newSkinIndex = GameManager.Instance.ChooseRandomGatchaSkinIndex(GameManager.Instance.gatchaSkinRarityArray);
        }

        // Same reroll-then-scan pattern for the piece: it rerolls while the piece is already
        // found, and the fallback keeps the last unfound piece index.
        int newSkinPieceIndex = GameManager.Instance.ChooseRandomGatchaSkinPieceIndex(GameManager.Instance.gatchaSkinsList[newSkinIndex].gatchaSkinPieceRarityValueArray);
        tryCount = 0;
        while(GameManager.Instance.gatchaSkinsList[newSkinIndex].gatchaSkinPieceArray[newSkinPieceIndex])
        {
            if (tryCount > 200)
            {
                for(int i = 0; i < GameManager.Instance.gatchaSkinsList[newSkinIndex].gatchaSkinPieceArray.Length; i++)
                {
                    if (!GameManager.Instance.gatchaSkinsList[newSkinIndex].gatchaSkinPieceArray[i])
                        newSkinPieceIndex = i;
                }
                break;
            }
            tryCount++;
            newSkinPieceIndex = GameManager.Instance.ChooseRandomGatchaSkinPieceIndex(GameManager.Instance.gatchaSkinsList[newSkinIndex].gatchaSkinPieceRarityValueArray);
        }
        AnalyticUtility.SendEvent("GD_FreeSkinPiece_New", new DalraVo.TransportLayer.AnalyticPlatform[] {
            DalraVo.TransportLayer.AnalyticPlatform.Facebook,
            DalraVo.TransportLayer.AnalyticPlatform.Firebase,
            DalraVo.TransportLayer.AnalyticPlatform.GameAnalytics
        });
        // Saves the piece and queues the notification before the cooldown is recorded, then marks
        // the button unavailable so Update resumes the countdown.
        SaveManager.Instance.AddGotchaPieceToSkinStatus(GameManager.Instance.gatchaSkinsList[newSkinIndex].skinName, newSkinPieceIndex);
        PrepareSkinNotification(GameManager.Instance.gatchaSkinsList[newSkinIndex], newSkinPieceIndex);
        SaveManager.Instance.WatchedFreeSkinPieceAd();
        SetFreeSkinPieceButton(false);
    }

    private void PrepareSkinNotification(SkinController skinController, int foundPieceIndex)
    {
        // The notification is stored in tempNotificationDetails. It only animates when the Dead
        // panel is current.
        tempNotificationDetails = new NotificationDetails ();

        tempNotificationDetails.skinName = skinController.skinName;
        tempNotificationDetails.header = skinController.header;
        tempNotificationDetails.unlockedSprite = skinController.backgroundWithBody;
        tempNotificationDetails.skinPiecesSpriteList = skinController.gatchaSkinPieceSpriteList;
        tempNotificationDetails.skinPieceArray = skinController.gatchaSkinPieceArray;

        if (UIManager.Instance.GetCurrentPanelType () == Panel.Type.Dead) 
            SkinNotificationAnim ();
    }

    private void SkinNotificationAnim () 
    {
        // Counts pieces already marked found in the skin's array, for the "found/total" label.
        totalSkinPieceCount = tempNotificationDetails.skinPieceArray.Length;
        foundSkinPieceCount = 0;
        for (int i = 0; i < tempNotificationDetails.skinPieceArray.Length; i++)
        {
            if (tempNotificationDetails.skinPieceArray[i])
            {
                foundSkinPieceCount++;
            }
        }

        // Two columns. Cell height divides the image height by the integer half of the piece
        // count. Example: a 200x300 image with 6 pieces gives 100x100 cells in 3 rows; with 5
        // pieces, 5/2 is 2, so cells are 150 high.
        skinPieceGridLayout.cellSize = new Vector2(skinNotificationImageRectTransform.sizeDelta.x / 2, skinNotificationImageRectTransform.sizeDelta.y / (totalSkinPieceCount / 2));

        // Pieces not yet found get their sprite and stay visible over the unlocked background
        // image. Found pieces are hidden, so that part of the background shows through. Child
        // images beyond the piece count are hidden.
        for (int i = 0; i < skinNotificationPiecesList.Count; i++)
        {
            if (i < tempNotificationDetails.skinPieceArray.Length)
            {
                if (!tempNotificationDetails.skinPieceArray[i])
                {
                    skinNotificationPiecesList[i].sprite = tempNotificationDetails.skinPiecesSpriteList[i];
                    skinNotificationPiecesList[i].enabled = true;
                }
                else
                {
                    skinNotificationPiecesList[i].enabled = false;
                }
            }
            else
            {
                skinNotificationPiecesList[i].enabled = false;
            }
        }

        // Example: header "Ninja" with 3 of 6 found gives "Ninja" on one line and "(3/6)" on the
        // next.
        pieceCountText.text   = tempNotificationDetails.header + "\n(" + foundSkinPieceCount + "/" + totalSkinPieceCount + ")";
        skinNotificationImage.sprite = tempNotificationDetails.unlockedSprite;
        // Slides the notification in to X 0, holds it, then slides it back to its start X. Only
        // after that does it check for newly unlocked skins and open the SkinUnlock panel if any
        // exist.
        DOTween.Sequence()
            .Append(skinPieceNotification.DOAnchorPosX(0, popupSlideTime))
            .SetDelay(0.5f)
            .Append(skinPieceNotification.DOAnchorPosX(skinPieceNotificationFirstAnchoredPosX, popupSlideTime).SetDelay(popupWaitTime))
            .OnComplete(() =>
            {
                GameManager.Instance.CheckUnlockedSkin();
                if (GameManager.Instance.unlockedSkinList.Count > 0)
                {
                    UIManager.Instance.ShowPanel(Panel.Type.SkinUnlock, false, false);
                }
            });
    }
}
