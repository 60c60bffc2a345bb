/*
 * These xUnit tests drive UI behaviour through the scene, the engine stepping calls and the
 * singletons `UIManager`, `GameManager` and `SessionCounter`. They cover four things: the
 * tutorial's alternating hints and its close, a button's press scaling, session counting when the
 * app resumes, and how popups and full panels share the panel stack.
 */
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

        // After one step the text shows the attack hint, and each 1.5 s run then switches it,
        // attack to sprint to attack, so the two hints alternate.
        Engine.Step();
        Assert.Equal(tutorial.attackString, tutorial.tutorialText.text);
        Engine.Run(1.5f);
        Assert.Equal(tutorial.sprintString, tutorial.tutorialText.text);
        Engine.Run(1.5f);
        Assert.Equal(tutorial.attackString, tutorial.tutorialText.text);

        // Closing must hide both the panel and its video player, stop playback, go back to the
        // Game panel and clear the first-tutorial flag.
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
        // Leaving restores scale 1 while the press is held and re-entering shrinks it again. Once
        // released, entering alone keeps scale 1, because no press is active.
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
        // The event is static, so the listener is removed in `finally` to keep a failed assert
        // from leaving it subscribed.
        SessionCounter.OnSessionCountChanged += listener;
        try
        {
            // A pause and resume with no time between them must not count as a session.
            Engine.Pause(true);
            Engine.Pause(false);
            Assert.Equal(0, SessionCounter.SessionCount);

            Engine.Pause(true);
            // Reflection backdates the private pause time by 60 seconds, so the resume looks a
            // minute away without the test waiting.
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

        // Screenshot opens over the game panel, which stays active, and shows its filter image;
        // going back hides both.
        ui.ShowPanel(Panel.Type.Screenshot, true, true);
        Assert.Equal(Panel.Type.Screenshot, ui.GetCurrentPanelType());
        Assert.True(scene.gamePanel.gameObject.activeSelf);
        Assert.True(scene.screenshotPanel.filterImage.activeSelf);
        ui.ReturnToPreviousPanel();
        Assert.False(scene.screenshotPanel.gameObject.activeSelf);
        Assert.False(scene.screenshotPanel.filterImage.activeSelf);
        Assert.Equal(Panel.Type.Game, ui.GetCurrentPanelType());

        // Tutorial opens as a popup with these arguments and keeps the game panel visible, while
        // Skins with the same arguments deactivates it.
        ui.ShowPanel(Panel.Type.Tutorial, false, false);
        Assert.True(scene.tutorialPanel.isCurrentlyPopup);
        Assert.True(scene.gamePanel.gameObject.activeSelf);
        ui.ReturnToPreviousPanel();

        ui.ShowPanel(Panel.Type.Skins, false, false);
        Assert.False(scene.gamePanel.gameObject.activeSelf);
        ui.ReturnToPreviousPanel();
        Assert.Equal(Panel.Type.Game, ui.GetCurrentPanelType());
        Assert.False(scene.skinsPanel.gameObject.activeSelf);
    }
}
