/*
 * Drives the skins screens from the menu: the ad skin panel with its ready, no-video and countdown
 * states, counting watched videos up to an unlock, trying a skin for one round, the tab slider,
 * the default colour picker and the web layout. The ad layer is driven directly: loading a video
 * makes one ready, and showing it uses it up. Cooldowns are set by writing DateTime.ToBinary text
 * into PlayerPrefs under the skin's name followed by AdTime. Most checks read panel objects and
 * texts right after a call, or after Engine.Step or Engine.Run.
 */
using System;
using System.Reflection;
using DalraVo.TransportLayer;
using UnityEngine;
using Xunit;

public class SkinsTests : GameTest
{
    /// <summary>
    /// Looks up a skin by name in skinsList and returns null if no skin has that name.
    /// </summary>
    SkinController Skin(string name) { return GameManager.Instance.skinsList.Find(s => s.skinName == name); }

    [Fact]
    public void TheSkinAdPanelShowsReadyNoVideoOrTheCountdown()
    {
        SkinsPanel panel = scene.skinsPanel;
        UIManager.Instance.ShowPanel(Panel.Type.Skins, false, false);
        SkinController medic = Skin("medic");

        TransportLayer.AdManager.LoadRewardedVideo(AdUnit);
        // With a video ready, the panel replaces the scroll view and shows its ready part with no
        // watches yet, (0/3), and it holds medic as the pending ad skin.
        panel.GetSkinAdPanel(medic.skinName, medic.adWatchCount, medic);
        Assert.True(panel.watchSkinAdPanel.activeSelf);
        Assert.False(panel.skinsScrollView.activeSelf);
        Assert.True(panel.skinAdReadyPanel.activeSelf);
        Assert.False(panel.skinAdWaitingPanel.activeSelf);
        Assert.Equal("(0/3)", panel.skinAdWatchCountText.text);
        Assert.Same(medic, GameManager.Instance.tempAdSkin);

        // Showing the video uses it up, so the same call finds no video and shows the no-video
        // text without a countdown.
        TransportLayer.AdManager.ShowRewardedVideo(AdUnit);
        panel.GetSkinAdPanel(medic.skinName, medic.adWatchCount, medic);
        Assert.True(panel.skinAdWaitingPanel.activeSelf);
        Assert.False(panel.skinAdCooldownText.gameObject.activeSelf);
        Assert.Equal("There is no video :(\nCheck back soon!", panel.skinAdWaitDescriptionText.text);

        // A watch time of now starts a one-hour countdown, which reads 00:59:5 and some seconds
        // after one step.
        PlayerPrefs.SetString(medic.skinName + "AdTime", DateTime.Now.ToBinary().ToString());
        panel.GetSkinAdPanel(medic.skinName, medic.adWatchCount, medic);
        Assert.True(panel.skinAdCooldownText.gameObject.activeSelf);
        Assert.Equal("New video is coming in:", panel.skinAdWaitDescriptionText.text);
        Engine.Step();
        Assert.StartsWith("00:59:5", panel.skinAdCooldownText.text);
    }

    [Fact]
    public void WatchingAnAdSkinsVideosCountsThemAndTheLastOneUnlocksIt()
    {
        UIManager.Instance.ShowPanel(Panel.Type.Skins, false, false);
        SkinsPanel panel = scene.skinsPanel;
        SkinController medic = Skin("medic");
        Assert.True(medic.isLocked);

        // Three watches unlock medic; each pass clears the saved watch time and loads a fresh
        // video so that the next watch is allowed.
        for (int watch = 1; watch <= 3; watch++)
        {
            PlayerPrefs.DeleteKey(medic.skinName + "AdTime");
            TransportLayer.AdManager.LoadRewardedVideo(AdUnit);
            panel.GetSkinAdPanel(medic.skinName, medic.adWatchCount, medic);
            GameManager.Instance.ShowIncentivizedAd("skinAd");
            // 3.5 seconds let the video finish and its watch be counted in PlayerPrefs under
            // AdWatchCount followed by the skin name.
            Engine.Run(3.5f);
            Assert.Equal(watch, PlayerPrefs.GetInt("AdWatchCount" + medic.skinName));
            if (watch < 3)
            {
                Assert.Equal("(" + watch + "/3)", panel.skinAdWatchCountText.text);
                Assert.Equal("New video is coming in:", panel.skinAdWaitDescriptionText.text);
                Assert.True(medic.isLocked);
                // The open panel leaves its countdown once the cooldown is over.
                DateTime watched = DateTime.Now.AddHours(-medic.adWatchCooldown);
                PlayerPrefs.SetString(medic.skinName + "AdTime", watched.ToBinary().ToString());
                typeof(SkinsPanel).GetField("tempAdDateTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, watched);
                Engine.Step();
                Assert.Equal("There is no video :(\nCheck back soon!", panel.skinAdWaitDescriptionText.text);
            }
        }

        // The third watch unlocks medic, puts it on the unlock screen, closes the ad panel and
        // clears tempAdSkin.
        Assert.False(medic.isLocked);
        Assert.Contains(medic, GameManager.Instance.unlockedSkinList);
        Assert.Same(medic.backgroundWithBody, scene.skinUnlockPanel.unlockedSkinBackgroundImage.sprite);
        Assert.False(panel.watchSkinAdPanel.activeSelf);
        Assert.True(panel.skinsScrollView.activeSelf);
        Assert.Null(GameManager.Instance.tempAdSkin);

        // A later piece that completes no skin brings no unlock screen back.
        GameManager.Instance.isFirstTutorial = false;
        GameManager.Instance.StartGame();
        DieToDeadPanel();
        WinAFreeSkinPiece();
        Assert.Equal(Panel.Type.Dead, UIManager.Instance.GetCurrentPanelType());
    }

    [Fact]
    public void ATriedSkinIsWornForOneRoundOnly()
    {
        GameManager.Instance.isFirstTutorial = false;
        // A try that is backed out of dresses no round.
        UIManager.Instance.ShowPanel(Panel.Type.Skins, false, false);
        // Opening the try panel and backing out before starting leaves the player in the default
        // red.
        scene.skinsPanel.OpenTrySkinPanel(Skin("pirate"));
        scene.skinsPanel.CloseTrySkinPanel();
        UIManager.Instance.ReturnToPreviousPanel();
        GameManager.Instance.StartGame();
        Assert.Equal("red", Player.headAnimation.Skeleton.SkinName);
        DieToDeadPanel();

        UIManager.Instance.ShowPanel(Panel.Type.Skins, false, false);
        scene.skinsPanel.OpenTrySkinPanel(Skin("viking"));
        Assert.True(scene.skinsPanel.trySkinPanel.activeSelf);

        // Starting from the try panel puts viking on the player for this round and sets
        // isInTryMode; after a death, the next Play clears both, and red returns.
        scene.skinsPanel.TrySkinGameStarter();

        Assert.False(scene.skinsPanel.trySkinPanel.activeSelf);
        Assert.Equal(Panel.Type.Game, UIManager.Instance.GetCurrentPanelType());
        Assert.True(GameManager.Instance.isInTryMode);
        Assert.Equal("viking", Player.headAnimation.Skeleton.SkinName);

        DieToDeadPanel();
        GameManager.Instance.StartGame();
        Assert.False(GameManager.Instance.isInTryMode);
        Assert.Equal("red", Player.headAnimation.Skeleton.SkinName);
    }

    [Fact]
    public void TheTabSliderMovesAndTheTabSpritesFollow()
    {
        SkinsPanel panel = scene.skinsPanel;
        UIManager.Instance.ShowPanel(Panel.Type.Skins, false, false);

        // Each slide is given 0.6 seconds; the pro tab settles 20 short of proSkinsAnchoredPosX
        // and takes the pressed sprite.
        panel.SlideToProSkins();
        Engine.Run(0.6f);
        Assert.Equal(panel.proSkinsAnchoredPosX - 20, panel.skinsSlider.anchoredPosition.x, 1);
        Assert.Same(panel.pressedButtonSprite, panel.proSkinsButtonImage.sprite);
        Assert.Same(panel.normalButtonSprite, panel.normalSkinsButtonImage.sprite);

        panel.SlideToNormalSkins();
        Engine.Run(0.6f);
        Assert.Equal(0f, panel.skinsSlider.anchoredPosition.x, 1);
        Assert.Same(panel.pressedButtonSprite, panel.normalSkinsButtonImage.sprite);

        panel.SlideToProSkins();
        Engine.Run(0.6f);
        // ResetSlider brings the slider back to 0 and the normal tab within one step.
        panel.ResetSlider();
        Engine.Step();
        Assert.Equal(0f, panel.skinsSlider.anchoredPosition.x, 1);
        Assert.Same(panel.pressedButtonSprite, panel.normalSkinsButtonImage.sprite);
    }

    [Fact]
    public void TheColourSelectorWrapsSavesAndDressesTheNextRound()
    {
        ColorSelector selector = scene.colorSelector;
        // A tenth of a second lets the selector show the saved colour, which is red on a fresh
        // save.
        Engine.Run(0.1f);
        Assert.Equal("red", selector.skinAnimation.Skeleton.SkinName);

        // Next moves the id from 0 to 1; two Prevs from 1 pass 0 and wrap round to 5, the last
        // colour.
        selector.GetNextColor();
        Assert.Equal(1, SaveManager.Instance.state.defaultSkinId);
        Assert.Equal("blue", selector.skinAnimation.Skeleton.SkinName);
        selector.GetPrevColor();
        selector.GetPrevColor();
        Assert.Equal(5, SaveManager.Instance.state.defaultSkinId);
        Assert.Equal(GameManager.Instance.humanColorList[5], selector.bodyColor.color);

        // Turning the first panel off and on shows the saved choice again, now orange at id 5, and
        // the next round dresses the player and the scoreboard background in it.
        scene.firstPanel.gameObject.SetActive(false);
        scene.firstPanel.gameObject.SetActive(true);
        Engine.Run(0.1f);
        Assert.Equal("orange", selector.skinAnimation.Skeleton.SkinName);

        StartRound();
        Assert.Equal("orange", Player.headAnimation.Skeleton.SkinName);
        Assert.Equal(GameManager.Instance.humanColorList[5], GameManager.Instance.scoreboardPlayerBackground1.color);
    }

    [Fact]
    public void OffMobileTheDeadAndSkinsPanelsUseTheirWebLayout()
    {
        // The flag is cleared before a second scene is loaded, and that scene's panels must come
        // up in their web layout.
        Application.isMobilePlatform = false;
        Scene webScene = Scene.Load();

        Assert.True(webScene.deadPanel.matchResultsWeb.activeSelf);
        Assert.False(webScene.deadPanel.matchResults.activeSelf);
        Assert.True(webScene.skinsPanel.skinsNextButton.activeSelf);
        StartRound();
        // 3.5 seconds of play show as 3s in both the last and the best survival texts of the web
        // layout.
        Engine.Run(3.5f);
        webScene.player.Die();
        Engine.Run(2f);
        Assert.Equal("3s", webScene.deadPanel.lastSurviveTimeTextWeb.text);
        Assert.Equal("3s", webScene.deadPanel.bestSurviveTimeTextWeb.text);
    }
}
