using System;
using System.Reflection;
using DalraVo.TransportLayer;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class UiTests : GameTest
{
    [Fact]
    public void TheTutorialPanelPlaysItsVideoWithHintsUntilItIsClosed()
    {
        StartRound(withTutorial: true);
        TutorialPanel tutorial = scene.tutorialPanel;
        Assert.True(tutorial.isCurrentlyPopup);
        Assert.True(tutorial.tutorialPlayer.isPlaying);

        Engine.Step();
        Assert.Equal(tutorial.attackString, tutorial.tutorialText.text);
        Engine.Run(1.5f);
        Assert.Equal(tutorial.sprintString, tutorial.tutorialText.text);
        Engine.Run(1.5f);
        Assert.Equal(tutorial.attackString, tutorial.tutorialText.text);

        UIManager.Instance.ReturnToPreviousPanel();
        Assert.False(tutorial.gameObject.activeSelf);
        Assert.False(tutorial.tutorialPlayer.gameObject.activeSelf);
        Assert.False(tutorial.tutorialPlayer.isPlaying);
        Assert.Equal(Panel.Type.Game, UIManager.Instance.GetCurrentPanelType());
        Assert.False(GameManager.Instance.isFirstTutorial);
    }

    [Fact]
    public void AButtonShrinksWhilePressedAndComesBackWhenLeftOrReleased()
    {
        ChangeScaleForButton button = scene.playButton;
        PointerEventData pointer = new PointerEventData();

        ((IPointerDownHandler)button).OnPointerDown(pointer);
        Assert.Equal(Vector3.one * 0.9f, button.transform.localScale);
        ((IPointerExitHandler)button).OnPointerExit(pointer);
        Assert.Equal(Vector3.one, button.transform.localScale);
        ((IPointerEnterHandler)button).OnPointerEnter(pointer);
        Assert.Equal(Vector3.one * 0.9f, button.transform.localScale);
        ((IPointerUpHandler)button).OnPointerUp(pointer);
        Assert.Equal(Vector3.one, button.transform.localScale);
        ((IPointerEnterHandler)button).OnPointerEnter(pointer);
        Assert.Equal(Vector3.one, button.transform.localScale);
    }

    [Fact]
    public void AResumeAfterAMinuteAwayCountsASessionAndAShorterOneDoesNot()
    {
        int notified = 0;
        Action listener = () => notified++;
        SessionCounter.OnSessionCountChanged += listener;
        try
        {
            Engine.Pause(true);
            Engine.Pause(false);
            Assert.Equal(0, SessionCounter.SessionCount);

            Engine.Pause(true);
            FieldInfo pauseTime = typeof(SessionCounter).GetField("pauseTime", BindingFlags.Instance | BindingFlags.NonPublic);
            pauseTime.SetValue(SessionCounter.Instance, DateTime.Now.AddSeconds(-60));
            Engine.Pause(false);
            Assert.Equal(1, SessionCounter.SessionCount);
            Assert.Equal(1, notified);
        }
        finally
        {
            SessionCounter.OnSessionCountChanged -= listener;
        }
    }

    [Fact]
    public void PopupsOpenOverThePanelAndOtherPanelsReplaceIt()
    {
        StartRound();
        UIManager ui = UIManager.Instance;

        ui.ShowPanel(Panel.Type.Screenshot, true, true);
        Assert.Equal(Panel.Type.Screenshot, ui.GetCurrentPanelType());
        Assert.True(scene.gamePanel.gameObject.activeSelf);
        Assert.True(scene.screenshotPanel.filterImage.activeSelf);
        ui.ReturnToPreviousPanel();
        Assert.False(scene.screenshotPanel.gameObject.activeSelf);
        Assert.False(scene.screenshotPanel.filterImage.activeSelf);
        Assert.Equal(Panel.Type.Game, ui.GetCurrentPanelType());

        ui.ShowPanel(Panel.Type.Tutorial, false, false);
        Assert.True(scene.tutorialPanel.isCurrentlyPopup);
        Assert.True(scene.gamePanel.gameObject.activeSelf);
        ui.ReturnToPreviousPanel();

        ui.ShowPanel(Panel.Type.Skins, false, false);
        Assert.False(scene.gamePanel.gameObject.activeSelf);
        ui.ReturnToPreviousPanelWithDelay(1f);
        Engine.Run(0.9f);
        Assert.Equal(Panel.Type.Skins, ui.GetCurrentPanelType());
        Engine.Run(0.2f);
        Assert.Equal(Panel.Type.Game, ui.GetCurrentPanelType());
        Assert.False(scene.skinsPanel.gameObject.activeSelf);
    }

    [Fact]
    public void ThePoolSpawnsFreeCopiesOnlyAndTracksWhatIsOut()
    {
        PoolManager pool = PoolManager.Instance;
        GameObject[] crates = new GameObject[8];
        for (int i = 0; i < 8; i++) crates[i] = pool.Spawn("Crate", new Vector3(i * 3f, 0f, 0f), Quaternion.identity);

        Assert.Null(pool.Spawn("Crate", Vector3.zero, Quaternion.identity));
        Assert.Equal(8, pool.activeCratesList.Count);
        Assert.Equal(new Vector3(6f, 0f, 0f), crates[2].transform.position);

        pool.Despawn(crates[2]);
        Assert.False(crates[2].activeSelf);
        Assert.DoesNotContain(crates[2].transform, pool.activeCratesList);
        Assert.Same(crates[2], pool.Spawn("Crate", Vector3.one, Quaternion.identity));
        Assert.Empty(pool.activeHealthPotionsList);
    }

    [Fact]
    public void TheSavedStateAndTheSkinsItUnlocksSurviveAReload()
    {
        SaveManager.Instance.state.bestScore = 321;
        SaveManager.Instance.state.twitterFollowed = true;
        SaveManager.Instance.SetDefaultSkinColor(3);
        for (int i = 0; i < 8; i++) SaveManager.Instance.AddGotchaPieceToSkinStatus("pirate", i);
        SaveManager.Instance.AddGotchaPieceToSkinStatus("fish", 4);
        PlayerPrefs.SetInt("AdWatchCountsnow", 4);

        Scene.Load();

        SaveState state = SaveManager.Instance.state;
        Assert.Equal(321, state.bestScore);
        Assert.True(state.twitterFollowed);
        Assert.Equal(3, state.defaultSkinId);
        Assert.Equal("yellow", state.equippedSkinName);
        Assert.False(GameManager.Instance.gatchaSkinsList.Find(s => s.skinName == "pirate").isLocked);
        SkinController fish = GameManager.Instance.gatchaSkinsList.Find(s => s.skinName == "fish");
        Assert.True(fish.isLocked);
        Assert.True(fish.gatchaSkinPieceArray[4]);
        Assert.False(GameManager.Instance.adSkinsList.Find(s => s.skinName == "snow").isLocked);
        Assert.True(GameManager.Instance.adSkinsList.Find(s => s.skinName == "medic").isLocked);
    }

    [Fact]
    public void WeightedPicksFollowTheirWeights()
    {
        int[] counts = new int[3];
        for (int i = 0; i < 4000; i++) counts[GameManager.Instance.ChooseRandomGatchaSkinIndex(new[] { 0, 3, 1 })]++;
        Assert.Equal(0, counts[0]);
        Assert.InRange(counts[1] / (float)counts[2], 2.6f, 3.4f);

        Assert.Equal(2, GameManager.Instance.ChooseRandomGatchaSkinPieceIndex(new[] { 0, 0, 5, 0 }));
    }

    [Fact]
    public void CheckUnlockedSkinUnlocksOnlyCompletedSkinsOnce()
    {
        SkinController viking = GameManager.Instance.gatchaSkinsList.Find(s => s.skinName == "viking");
        SkinController pirate = GameManager.Instance.gatchaSkinsList.Find(s => s.skinName == "pirate");
        SkinController medic = GameManager.Instance.adSkinsList.Find(s => s.skinName == "medic");
        for (int i = 0; i < 8; i++) viking.gatchaSkinPieceArray[i] = true;
        for (int i = 0; i < 7; i++) pirate.gatchaSkinPieceArray[i] = true;
        PlayerPrefs.SetInt("AdWatchCountmedic", medic.adWatchCount);

        GameManager.Instance.CheckUnlockedSkin();
        GameManager.Instance.CheckUnlockedSkin();

        Assert.False(viking.isLocked);
        Assert.True(pirate.isLocked);
        Assert.False(medic.isLocked);
        Assert.Equal(new[] { viking, medic }, GameManager.Instance.unlockedSkinList);
        Assert.Same(medic.backgroundWithBody, scene.skinUnlockPanel.unlockedSkinBackgroundImage.sprite);
    }
}
