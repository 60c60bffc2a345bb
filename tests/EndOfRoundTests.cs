/*
 * Covers what follows the player's death: the Dead panel's stats and their saved bests, the
 * screenshot, and the free skin piece earned by a rewarded video, with its error popups, cooldown
 * and skin unlock. Each test ends a quiet round with DieToDeadPanel, then drives the ad layer by
 * hand, calling LoadRewardedVideo before WatchFreeSkinPieceAd so that a video is ready. Saved
 * values are checked both on SaveManager.Instance.state and after Load, which reads the save
 * again.
 */
using System;
using System.Linq;
using DalraVo.TransportLayer;
using UnityEngine;
using Xunit;

public class EndOfRoundTests : GameTest
{
    [Fact]
    public void ThePlayersDeathSavesTheStatsAndShowsThemOnTheDeadPanel()
    {
        StartQuietRound();
        Human bot = Bots[0];
        // Two bots sit side by side just in front of the player, and the first has 25 health, so
        // one bite hits both and kills one. This gives the round one kill and a combo of two.
        bot.transform.position = Player.transform.position + new Vector3(-0.3f, -1.2f, 0f);
        Bots[1].transform.position = Player.transform.position + new Vector3(0.3f, -1.2f, 0f);
        bot.SetHealth(25f);
        PlayerBites();
        // Three seconds of play set the survival time that the panel shows as 3s.
        Engine.Run(3f);
        // The score is read before death because it is the value that the panel and the save must
        // show.
        int score = Player.score;

        DieToDeadPanel();

        Assert.Equal(Panel.Type.Dead, UIManager.Instance.GetCurrentPanelType());
        DeadPanel deadPanel = scene.deadPanel;
        Assert.Equal("1", deadPanel.lastKillText.text);
        Assert.Equal(score.ToString(), deadPanel.lastPlayerScoreText.text);
        Assert.Equal("3s", deadPanel.lastSurviveTimeText.text);
        Assert.Equal("1", deadPanel.bestKillText.text);
        // Exactly one of the four social buttons must be showing.
        Assert.Single(new[] { deadPanel.facebookLikeButton, deadPanel.twitterLikeButton, deadPanel.youtubeButton, deadPanel.instagramButton }, b => b.activeSelf);
        // A fresh save wears the first default skin.
        Assert.Equal("red", deadPanel.skinButtonAnimation.Skeleton.SkinName);
        Assert.Equal("idle", deadPanel.skinButtonAnimation.AnimationState.Tracks.Items[0].Animation.Name);

        // Opening the Screenshot panel must fill its image with the same texture object that the
        // capture holds.
        UIManager.Instance.ShowPanel(Panel.Type.Screenshot, true, true);
        Assert.NotNull(scene.screenshotPanel.screenshotRawImage.texture);
        Assert.Same(CaptureScreenshot.instance.ScreenshotTexture, scene.screenshotPanel.screenshotRawImage.texture);

        // A worse second round keeps the bests, and the saved state survives a reload.
        UIManager.Instance.ReturnToPreviousPanel();
        // The second round is started from the Dead panel and ended at once, so it has no kill and
        // cannot beat the first round's bests.
        GameManager.Instance.StartGame();
        DieToDeadPanel();
        Assert.Equal("0", deadPanel.lastKillText.text);
        Assert.Equal("1", deadPanel.bestKillText.text);
        Assert.Equal(score.ToString(), deadPanel.bestPlayerScoreText.text);
        Assert.Equal("3s", deadPanel.bestSurviveTimeText.text);
        // The best combo of x2 comes from the first round's double bite.
        Assert.Equal("x2", deadPanel.bestMaxComboText.text);
        // Load reads the save again, so the best score must come back from the saved data and not
        // only from memory.
        SaveManager.Instance.Load();
        Assert.Equal(score, SaveManager.Instance.state.bestScore);
    }

    [Fact]
    public void TheFreeSkinPieceShowsAnErrorWithoutConnectionOrVideo()
    {
        StartQuietRound();
        DieToDeadPanel();
        DeadPanel deadPanel = scene.deadPanel;

        // With no connection, the popup names the missing connection.
        Application.internetReachability = NetworkReachability.NotReachable;
        deadPanel.WatchFreeSkinPieceAd();
        Assert.True(deadPanel.errorPopup.activeSelf);
        Assert.Equal("No Internet Connection!", deadPanel.errorPopupText.text);

        // With a connection but no video loaded, the popup reports a failed load instead; it
        // closes itself within 3 seconds and leaves the Dead panel current.
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        deadPanel.WatchFreeSkinPieceAd();
        Assert.Equal("Failed to Load!", deadPanel.errorPopupText.text);
        Engine.Run(3f);
        Assert.False(deadPanel.errorPopup.activeSelf);
        Assert.Equal(Panel.Type.Dead, UIManager.Instance.GetCurrentPanelType());
    }

    [Fact]
    public void AWatchedAdGivesAFreeSkinPieceAndStartsTheCooldown()
    {
        StartQuietRound();
        DieToDeadPanel();
        DeadPanel deadPanel = scene.deadPanel;
        Assert.True(deadPanel.freeSkinPieceButton.interactable);

        TransportLayer.AdManager.LoadRewardedVideo(AdUnit);
        deadPanel.WatchFreeSkinPieceAd();
        // The UI stays locked while the video plays and returns to Dead after about 2 seconds.
        Assert.Equal(Panel.Type.LockUI, UIManager.Instance.GetCurrentPanelType());
        Engine.Run(2.1f);
        Assert.Equal(Panel.Type.Dead, UIManager.Instance.GetCurrentPanelType());
        Engine.Run(2.2f);

        // Single also proves that only one gatcha skin gained a piece, and the next line proves it
        // gained exactly one.
        SkinController skin = GameManager.Instance.gatchaSkinsList.Single(s => s.gatchaSkinPieceArray.Contains(true));
        Assert.Equal(1, skin.gatchaSkinPieceArray.Count(p => p));
        // The text pairs the skin's header with its piece count out of 8.
        Assert.Equal(skin.header + "\n(1/8)", deadPanel.pieceCountText.text);
        // The notification has slid in to x 0 by now, and it slides out to 800 four seconds later.
        Assert.Equal(0f, deadPanel.skinPieceNotification.anchoredPosition.x, 1);
        Assert.False(deadPanel.freeSkinPieceButton.interactable);
        // The cooldown counts down from six hours, so just after the watch it reads 05:59:5
        // followed by some seconds.
        Assert.StartsWith("05:59:5", deadPanel.freeSkinPieceCooldownText.text);
        SaveManager.Instance.Load();
        Assert.Single(SaveManager.Instance.state.gatchaSkinStatusList, s => s.skinName == skin.skinName && s.pieces.Count(p => p) == 1);

        Engine.Run(4f);
        Assert.Equal(800f, deadPanel.skinPieceNotification.anchoredPosition.x, 1);
        Assert.Equal(Panel.Type.Dead, UIManager.Instance.GetCurrentPanelType());

        // Backdating the last free piece by six hours, stored as DateTime.ToBinary text, ends the
        // cooldown, and one step turns the button back on.
        SaveManager.Instance.state.freeSkinPieceLastTime = DateTime.Now.AddHours(-6).ToBinary().ToString();
        Engine.Step();
        Assert.True(deadPanel.freeSkinPieceButton.interactable);
    }

    [Fact]
    public void TheLastPieceOfASkinUnlocksItOnTheSkinUnlockPanel()
    {
        StartQuietRound();
        SkinController viking = GameManager.Instance.gatchaSkinsList.Find(s => s.skinName == "viking");
        foreach (SkinController skin in GameManager.Instance.gatchaSkinsList)
        {
            // With every other gatcha skin unlocked and viking already holding pieces 1 to 7, the
            // won piece is expected to be viking's eighth.
            if (skin != viking) skin.isLocked = false;
        }
        for (int i = 1; i < 8; i++) SaveManager.Instance.AddGotchaPieceToSkinStatus("viking", i);
        DieToDeadPanel();

        WinAFreeSkinPiece();

        Assert.False(viking.isLocked);
        Assert.Equal(Panel.Type.SkinUnlock, UIManager.Instance.GetCurrentPanelType());
        Assert.Same(viking.backgroundWithBody, scene.skinUnlockPanel.unlockedSkinBackgroundImage.sprite);
        // The unlocked skin is placed on unlockedSkinList for the unlock panel.
        Assert.Contains(viking, GameManager.Instance.unlockedSkinList);

        // Closing it resets the screen and takes the skin off the list.
        UIManager.Instance.ReturnToPreviousPanel();
        Assert.Equal(Panel.Type.Dead, UIManager.Instance.GetCurrentPanelType());
        Assert.Null(scene.skinUnlockPanel.unlockedSkinBackgroundImage.sprite);
        Assert.Empty(GameManager.Instance.unlockedSkinList);

        // A later piece of another skin does not unlock viking again.
        GameManager.Instance.gatchaSkinsList.Find(s => s.skinName == "pirate").isLocked = true;
        SaveManager.Instance.state.freeSkinPieceLastTime = DateTime.Now.AddHours(-6).ToBinary().ToString();
        Engine.Step();
        WinAFreeSkinPiece();
        // That single piece leaves pirate incomplete, so the Dead panel stays current and viking
        // is not shown again.
        Assert.Equal(Panel.Type.Dead, UIManager.Instance.GetCurrentPanelType());
    }
}
