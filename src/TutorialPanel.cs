using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class TutorialPanel : Panel
{
    public VideoPlayer tutorialPlayer;
    public Text tutorialText;
    public GameObject tutorialImageWeb;

    [TextArea]
    public string attackString;

    [TextArea]
    public string sprintString;

    public void RestartTutorialVideo()
    {
        tutorialPlayer.gameObject.SetActive(true);
        tutorialPlayer.isLooping = true;
        tutorialPlayer.Play();
        // Rewinds to frame 0 so that ChangeTutorialTextCoroutine goes back to showing the attack
        // hint.
        tutorialPlayer.frame = 0;
    }

    /// <summary>
    /// Runs forever, showing the attack hint before frame 90 and the sprint hint from frame 90; it
    /// depends on the player looping back to the start.
    /// </summary>
    public IEnumerator ChangeTutorialTextCoroutine()
    {
        while (true)
        {
            yield return new WaitUntil(() => tutorialPlayer.frame < 90);

            tutorialText.text = attackString;

            yield return new WaitUntil(() => tutorialPlayer.frame >= 90);

            tutorialText.text = sprintString;
        }
    }

    public void StopTutorialVideo()
    {
        tutorialPlayer.Stop();
        tutorialPlayer.gameObject.SetActive(false);
        // Unloads assets that are no longer referenced once the video is stopped and hidden.
        Resources.UnloadUnusedAssets();
    }
}
