/*
 * Exercises the bots' Brain steering and the AIManager lookups on a quiet round, where every bot's
 * brain starts disabled. A test either wakes one brain and advances time with Engine.Step or
 * Engine.Run, or calls TargetAI directly and reads the NewDirection it picks, so that a single
 * decision can be checked without any movement. Positions are set by hand relative to the player,
 * who faces down, so each expected heading follows from those offsets.
 */
using UnityEngine;
using Xunit;

public class BotTests : GameTest
{
    /// <summary>
    /// Turns back on only this bot's brain, which StartQuietRound switched off, so the other bots
    /// stay frozen; the returned brain lets the test read its state and heading.
    /// </summary>
    Brain WakeBrain(Human bot)
    {
        Brain brain = bot.GetComponent<Brain>();
        brain.enabled = true;
        return brain;
    }

    [Fact]
    public void ABotAtTheArenaEdgeTurnsBackInside()
    {
        StartQuietRound();
        Human bot = Bots[0];
        // The bot starts 0.1 inside the right bound, so the first step must flag the edge and
        // point it mostly left, with x below -0.8.
        bot.transform.position = new Vector3(GameManager.Instance.max_x_position - 0.1f, 0f, 0f);
        Brain brain = WakeBrain(bot);

        Engine.Step();

        Assert.True(brain.isOnEdge);
        Assert.True(brain.NewDirection.x < -0.8f);
        // One second of running must carry the bot more than a unit back inside, so the bot
        // follows the heading as well as setting it.
        Engine.Run(1f);
        Assert.True(bot.transform.position.x < GameManager.Instance.max_x_position - 1f);
    }

    [Fact]
    public void ABotNearThePlayerTargetsItAndAttacks()
    {
        StartQuietRound();
        // With the timer at the full cooldown, the player is fair game; the backing-away test
        // below sets the timer to zero instead.
        Player.immunityTimer = GameManager.Instance.immunityCooldown;
        Human bot = BotInFrontOfPlayer(3f);
        Brain brain = WakeBrain(bot);

        // The brain gets 0.3 seconds to find its nearest rival and switch to Targetting.
        Engine.Run(0.3f);
        Assert.Equal(Brain.AIState.Targetting, brain.state);
        Assert.Same(Player, bot.nearestHuman);

        bool attacked = false;
        // The bite waits on the brain's own timing, so the loop steps up to 600 frames and stops
        // at the first frame the bot is attacking.
        for (int i = 0; i < 600 && !attacked; i++)
        {
            Engine.Step();
            attacked = bot.isAttacking;
        }
        Assert.True(attacked);
    }

    [Fact]
    public void ABotBacksAwayFromAnImmunePlayer()
    {
        StartQuietRound();
        Human bot = BotInFrontOfPlayer(3f);
        bot.nearestHuman = Player;
        Player.immunityTimer = 0f;

        // The vector passed points straight up, from a bot 3 below the player to the player, so
        // backing away means a heading straight down.
        bot.GetComponent<Brain>().TargetAI(Player.transform.position - bot.transform.position);

        Assert.True(Vector2.Distance(bot.GetComponent<Brain>().NewDirection, Vector2.down) < 0.01f);
    }

    [Fact]
    public void ABotLowOnHealthGoesForANearbyCookieRatherThanTheFight()
    {
        StartQuietRound();
        Player.immunityTimer = GameManager.Instance.immunityCooldown;
        Human bot = BotInFrontOfPlayer(3f);
        bot.nearestHuman = Player;
        // At 10 health the bot is low, and a cookie 2 to its right competes with the player
        // straight above it.
        bot.SetHealth(10f);
        Transform cookie = PoolManager.Instance.activeHealthPotionsList[0];
        cookie.position = bot.transform.position + new Vector3(2f, 0f, 0f);
        Brain brain = bot.GetComponent<Brain>();

        int towardCookie = 0, towardPlayer = 0;
        // The pick may differ between calls, so 40 decisions are counted and the cookie must win
        // more often; isRotating is reset each time so that every call sets a fresh heading.
        for (int i = 0; i < 40; i++)
        {
            brain.isRotating = false;
            brain.TargetAI(Player.transform.position - bot.transform.position);
            if (Vector2.Distance(brain.NewDirection, Vector2.right) < 0.01f) towardCookie++;
            if (Vector2.Distance(brain.NewDirection, Vector2.up) < 0.01f) towardPlayer++;
        }

        Assert.True(towardCookie > towardPlayer);
    }

    [Fact]
    public void ABotRunningIntoACrateBitesDashesOrTurnsAway()
    {
        StartQuietRound();
        Human bot = Bots[0];
        Brain brain = WakeBrain(bot);
        Engine.Step();
        Vector2 heading = brain.NewDirection;
        // The crate goes half a unit to the right after the first heading is read, so the next
        // step must react to it.
        PoolManager.Instance.activeCratesList[0].position = bot.transform.position + new Vector3(0.5f, 0f, 0f);

        Engine.Step();

        // Either reaction passes: a bite sets isAttacking, and a dash or a turn changes the
        // heading.
        Assert.True(bot.isAttacking || brain.NewDirection != heading);
    }

    [Fact]
    public void TheTutorialBotComesInFrontOfThePlayerThenPlaysNormally()
    {
        StartRound(withTutorial: true);
        Human bot = GameManager.Instance.humans.Find(h => h.isSetForTutorial);
        Brain brain = bot.GetComponent<Brain>();
        // The goal is 3 units in front of the player, along the body's down axis.
        Vector3 goal = Player.transform.position - Player.body.up * 3f;
        float distance = Vector3.Distance(bot.transform.position, goal);

        Engine.Run(1f);

        // After one second the bot must be at least 2 units closer to that spot, and five seconds
        // later it must have left the Tutorial state.
        Assert.True(Vector3.Distance(bot.transform.position, goal) < distance - 2f);
        Engine.Run(5f);
        Assert.NotEqual(Brain.AIState.Tutorial, brain.state);
    }

    [Fact]
    public void AIManagerFindsTheNearestActiveRivalAndTheNearestPotion()
    {
        StartQuietRound();
        Human near = Bots[0], nearer = Bots[1];
        near.transform.position = Player.transform.position + new Vector3(3f, 0f, 0f);
        nearer.transform.position = Player.transform.position + new Vector3(2f, 0f, 0f);

        // With true, the human whose name is passed is skipped, so the nearer bot at 2 wins; with
        // false it is not skipped, and the player, standing at the point asked about, is returned.
        Assert.Same(nearer, AIManager.Instance.RequestClosestHuman(Player.transform.position, Player.humanName, true));
        Assert.Same(Player, AIManager.Instance.RequestClosestHuman(Player.transform.position, Player.humanName, false));
        // A deactivated bot drops out of the search, so near, at 3, is next.
        nearer.gameObject.SetActive(false);
        Assert.Same(near, AIManager.Instance.RequestClosestHuman(Player.transform.position, Player.humanName, true));
        // The first entry, the player, is no answer while inactive, however close.
        Player.gameObject.SetActive(false);
        Assert.Same(near, AIManager.Instance.RequestClosestHuman(Player.transform.position, Bots[1].humanName, true));
        Assert.Same(near, AIManager.Instance.RequestClosestHuman(Player.transform.position, Player.humanName, false));

        Transform cookie = PoolManager.Instance.activeHealthPotionsList[3];
        cookie.position = new Vector3(33f, 33f, 0f);
        // The query point is off by 1 on each axis and by 5 in z, yet the cookie moved to that far
        // corner is still found, and the method returns its position rather than its Transform.
        Assert.Equal(cookie.position, AIManager.Instance.RequestClosestHealthPotion(new Vector3(34f, 34f, 5f)));
        Transform water = PoolManager.Instance.activeStaminaPotionsList[2];
        water.position = new Vector3(-33f, 33f, 0f);
        Assert.Equal(water.position, AIManager.Instance.RequestClosestStaminaPotion(new Vector3(-34f, 34f, 0f)));
    }
}
