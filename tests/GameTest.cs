using System.Collections.Generic;
using DalraVo.TransportLayer;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh scene for each test, loaded as the example loads it, with saved data cleared.
/// </summary>
public abstract class GameTest
{
    protected readonly Scene scene;

    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(1234);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Application.isMobilePlatform = true;
        scene = Scene.Load();
    }

    protected Human Player { get { return scene.player; } }

    protected static string AdUnit { get { return TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id; } }

    protected List<Human> Bots
    {
        get { return GameManager.Instance.humans.FindAll(h => h != Player && h.gameObject.activeSelf); }
    }

    /// <summary>Taps Play; the tutorial only when asked for.</summary>
    protected void StartRound(bool withTutorial = false)
    {
        GameManager.Instance.isFirstTutorial = withTutorial;
        GameManager.Instance.StartGame();
    }

    /// <summary>
    /// Starts a round, lets the bots the player's spawn put away come back, then stops every bot's
    /// brain so nothing moves unless a test moves it.
    /// </summary>
    protected void StartQuietRound()
    {
        StartRound();
        Engine.Step();
        foreach (Human bot in Bots)
        {
            bot.GetComponent<Brain>().enabled = false;
            bot.rgbd.velocity = Vector2.zero;
        }
    }

    /// <summary>Puts a bot at rest the given distance in front of the player (the player faces down).</summary>
    protected Human BotInFrontOfPlayer(float distance = 1.2f)
    {
        Human bot = Bots[0];
        bot.transform.position = Player.transform.position + new Vector3(0f, -distance, 0f);
        return bot;
    }

    protected static int ActiveChildren(Transform parent, string name)
    {
        int count = 0;
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i).name == name && parent.GetChild(i).gameObject.activeSelf) count++;
        }
        return count;
    }

    /// <summary>The player dies and the Dead panel comes up.</summary>
    protected void DieToDeadPanel()
    {
        Player.Die();
        Engine.Run(2f);
    }

    /// <summary>
    /// On the Dead panel: a ready video is watched for a free skin piece, and its notification
    /// comes and goes.
    /// </summary>
    protected void WinAFreeSkinPiece()
    {
        TransportLayer.AdManager.LoadRewardedVideo(AdUnit);
        scene.deadPanel.WatchFreeSkinPieceAd();
        Engine.Run(9f);
    }

    /// <summary>One bite of the player, run to its end.</summary>
    protected void PlayerBites()
    {
        Player.MeleeAttack();
        Engine.Run(0.35f);
    }
}
