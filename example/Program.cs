/*
 * Plays one scripted round without a player at the controls. It seeds the random generator if an
 * argument is given, loads a fresh scene, presses Play, and then steps the engine one frame at a
 * time. On each frame it steers the player toward the closest other fighter, and it prints a
 * status line every 600 frames. Bot deaths are counted by watching each bot's isDead flag change.
 * The run ends at the Dead panel or at the time limit, and then it prints the round's results and
 * the Dead panel's texts.
 */
using System;
using CnControls;
using UnityEngine;

/// <summary>
/// Starts the game: loads the scene, taps Play, then plays the player with the joystick pointed at
/// the nearest rival and the attack button held (the skill button when a rival is close), until
/// the player dies or 10 minutes of game time pass.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // int.Parse throws on a non-numeric argument. A given seed makes UnityEngine.Random repeat
        // the same sequence, so runs with the same seed play out the same way.
        if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));

        Scene scene = Scene.Load();
        Human player = scene.player;
        GameManager.Instance.StartGame();
        Console.WriteLine("Play: round started with " + CountBots() + " bots, " + PoolManager.Instance.activeCratesList.Count + " crates and " + PoolManager.Instance.activeStaminaPotionsList.Count + " stamina potions");

        // The attack button is pressed once here and never released, so it stays held for the
        // whole run.
        scene.playerController.AttackButtonDown();
        const float roundLimit = 600f;
        int frame = 0, botDeaths = 0;
        System.Collections.Generic.HashSet<Human> deadBots = new System.Collections.Generic.HashSet<Human>();
        // The limit is in game time: frames × Engine.FrameTime. The loop keeps stepping after the
        // player dies, without steering, until the dying player's coroutine brings up the Dead
        // panel.
        while (frame * Engine.FrameTime < roundLimit && UIManager.Instance.GetCurrentPanelType() != Panel.Type.Dead)
        {
            if (!player.isDead)
            {
                Human rival = AIManager.Instance.RequestClosestHuman(player.transform.position, player.humanName, true);
                // The raw offset goes to the axes without normalizing. A rival 3 right and 4 down
                // gives Horizontal 3 and Vertical -4, with magnitude 5, which is too far for the
                // skill.
                Vector2 toRival = rival.transform.position - player.transform.position;
                CnInputManager.SetAxis("Horizontal", toRival.x);
                CnInputManager.SetAxis("Vertical", toRival.y);
                // While a rival is within 4 units and stamina allows, the skill button is clicked
                // on every such frame.
                if (toRival.magnitude < 4f && player.HaveStaminaToAttack())
                {
                    scene.playerController.SkillButtonClick();
                }
            }

            Engine.Step();
            frame++;
            foreach (Human human in GameManager.Instance.humans)
            {
                if (human == player) continue;
                // HashSet.Add returns false for a bot already recorded, so a bot that lies dead
                // across many frames counts once. Removing it once it is alive again, after a
                // respawn from the pool, lets its next death count.
                if (human.isDead && deadBots.Add(human)) botDeaths++;
                else if (!human.isDead) deadBots.Remove(human);
            }

            if (frame % 600 == 0)
            {
                // The first column is game seconds (frame × FrameTime), not the frame count.
                Console.WriteLine(string.Format("{0,4:0}s  level {1}  score {2,4}  health {3,5:0.0}  stamina {4,5:0.0}  bots alive {5}",
                    frame * Engine.FrameTime, player.currentLevel, player.score, player.health, player.stamina, CountBots()));
            }
        }

        Console.WriteLine("Bots killed (and respawned from the pool): " + botDeaths + "; player kills: " + GameManager.Instance.playerKillCount);
        if (player.isDead)
        {
            // lastSurviveTime is the whole-second value that GameManager's dead coroutine saves.
            Console.WriteLine(player.indicatorText.text + " after " + SaveManager.Instance.state.lastSurviveTime + " s");
        }
        else
        {
            Console.WriteLine("Survived the " + roundLimit + " s limit at level " + player.currentLevel + " with score " + player.score);
        }

        DeadPanel deadPanel = scene.deadPanel;
        if (UIManager.Instance.GetCurrentPanelType() == Panel.Type.Dead)
        {
            // The Dead panel's texts are printed only if that panel is current; a run that hits
            // the time limit skips this.
            Console.WriteLine("Dead panel: kills " + deadPanel.lastKillText.text + " (best " + deadPanel.bestKillText.text + "), score " + deadPanel.lastPlayerScoreText.text
                + " (best " + deadPanel.bestPlayerScoreText.text + "), survived " + deadPanel.lastSurviveTimeText.text + " (best " + deadPanel.bestSurviveTimeText.text
                + "), max combo " + deadPanel.lastMaxComboText.text + " (best " + deadPanel.bestMaxComboText.text + ")");
        }
    }

    static int CountBots()
    {
        int count = 0;
        foreach (Human human in GameManager.Instance.humans)
        {
            // Pooled bots that are inactive are not counted, and neither are active bots that are
            // dead.
            if (human != GameManager.Instance.player && human.gameObject.activeSelf && !human.isDead) count++;
        }
        return count;
    }
}
