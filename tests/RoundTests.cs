/*
 * Checks the round from the player's side: starting with Play, joystick and button input, bites on
 * bots, crates and potions, scoring and levels, the leader's crown, combos, stamina, and where the
 * player and the bots spawn. Most tests start a quiet round and place one bot or pickup a fixed
 * distance in front of the player, who faces down. They then bite with PlayerBites or advance time
 * with Engine.Step and Engine.Run. The expected numbers are traced from values the tests
 * themselves show, such as 25 damage per bite at level 1 and 10 points per kill. Several later
 * checks rely on the state that earlier steps in the same test left behind.
 */
using System.Collections.Generic;
using CnControls;
using UnityEngine;
using Xunit;

public class RoundTests : GameTest
{
    [Fact]
    public void PlayStartsTheRoundWithBotsCratesAndPotionsAndTheTutorialOnlyOnce()
    {
        // The tutorial start makes Tutorial the current panel, while the game panel and the player
        // are already active.
        StartRound(withTutorial: true);

        Assert.Equal(Panel.Type.Tutorial, UIManager.Instance.GetCurrentPanelType());
        Assert.True(scene.gamePanel.gameObject.activeSelf);
        Assert.True(Player.gameObject.activeSelf);
        // The pool holds 8 crates and 6 stamina potions at the start.
        Assert.Equal(8, PoolManager.Instance.activeCratesList.Count);
        Assert.Equal(6, PoolManager.Instance.activeStaminaPotionsList.Count);
        Human tutorialBot = GameManager.Instance.humans.Find(h => h.isSetForTutorial);
        Assert.Equal(Brain.AIState.Tutorial, tutorialBot.GetComponent<Brain>().state);

        // After one step, every bot other than the player is back, each with its own name and none
        // within 12 of the player.
        Engine.Step();
        List<Human> bots = Bots;
        Assert.Equal(GameManager.NUMBER_OF_HUMANS - 1, bots.Count);
        // The set of names has as many entries as there are bots only if no name repeats.
        Assert.Equal(bots.Count, new HashSet<string>(bots.ConvertAll(b => b.humanName)).Count);
        Assert.DoesNotContain(bots, b => Vector2.Distance(b.transform.position, Player.transform.position) < 12f);

        // isFirstTutorial is not reset here, yet after a death the second Play goes straight to
        // the Game panel with the tutorial hidden, so the tutorial runs only once.
        DieToDeadPanel();
        GameManager.Instance.StartGame();
        Assert.Equal(Panel.Type.Game, UIManager.Instance.GetCurrentPanelType());
        Assert.False(scene.tutorialPanel.gameObject.activeSelf);
    }

    [Fact]
    public void TheJoystickMovesAndTurnsThePlayer()
    {
        StartQuietRound();
        Vector3 start = Player.transform.position;

        // Full right on the joystick for one second must move the player 3.5 to 5 units along x
        // and almost nothing along y.
        CnInputManager.SetAxis("Horizontal", 1f);
        CnInputManager.SetAxis("Vertical", 0f);
        Engine.Run(1f);

        Vector3 moved = Player.transform.position - start;
        Assert.InRange(moved.x, 3.5f, 5f);
        Assert.InRange(moved.y, -0.1f, 0.1f);
        // The body's local down axis points where the player goes.
        Assert.True(Vector2.Distance(-(Vector2)Player.body.up, Vector2.right) < 0.01f);
    }

    [Fact]
    public void TheAttackButtonBitesAndTheSkillButtonDashesAtAStaminaCost()
    {
        StartQuietRound();

        // Holding the attack button keeps the bite going with its trigger active; after release
        // the bite ends within half a second.
        scene.playerController.AttackButtonDown();
        Engine.Run(0.2f);
        Assert.True(Player.isAttacking);
        Assert.True(Player.attackTrigger.gameObject.activeSelf);
        scene.playerController.AttackButtonUp();
        Engine.Run(0.5f);
        Assert.False(Player.isAttacking);

        // Two slots are enough. Running the way it dashes, only the dash moves the player.
        Vector3 start = Player.transform.position;
        // 50 stamina is two slots; the dash spends both, leaving 0, and covers about 3 units in
        // 0.2 seconds.
        Player.stamina = 50f;
        CnInputManager.SetAxis("Vertical", -1f);
        scene.playerController.SkillButtonClick();
        Assert.Equal(0f, Player.stamina, 1);
        Engine.Run(0.2f);
        Assert.InRange(Vector3.Distance(start, Player.transform.position), 2.9f, 3.3f);
        CnInputManager.SetAxis("Vertical", 0f);
        Engine.Run(1f);

        // With no attack cooldown set, the player can dash again right after a dash.
        GameManager.Instance.attackCooldownDuration = 0f;
        // The cooldown exists both as a duration and as a cached WaitForSeconds, so both are
        // zeroed.
        GameManager.Instance.attackCooldownWFS = new WaitForSeconds(0f);
        Player.stamina = 100f;
        scene.playerController.SkillButtonClick();
        Engine.Run(1.5f);
        // Once the second dash is over, the player can attack again and the dash trail is off.
        Assert.True(Player.canAttack);
        Assert.False(Player.trail.gameObject.activeSelf);

        // 10 stamina is less than a dash needs, so the button only shows the out-of-stamina text.
        Player.stamina = 10f;
        scene.playerController.SkillButtonClick();
        Assert.False(Player.isAttacking);
        Assert.Equal(GameManager.Instance.outOfStaminaStr, Player.indicatorText.text);
    }

    [Fact]
    public void ABiteHurtsSlowsPushesAndFlashesTheVictim()
    {
        StartQuietRound();
        Human bot = BotInFrontOfPlayer();
        // The bot gets its own sideways speed, which the knockback must override.
        bot.rgbd.velocity = new Vector2(3f, 0f);

        Player.MeleeAttack();
        while (bot.health == 100f) Engine.Step();
        // This is where the bot stood at the moment of the hit, found by stepping until its health
        // dropped; the push is measured from here over knockbackDuration.
        Vector3 bitten = bot.transform.position;
        Engine.Run(GameManager.Instance.knockbackDuration);

        // One bite at level 1 takes 25 of the bot's 100 health and gives the player 2 points.
        Assert.Equal(75f, bot.health, 1);
        Assert.True(bot.isSlowedDown);
        // The bitten head is tinted away from white.
        Assert.NotEqual(Color.white, bot.headAnimation.Skeleton.GetColor());
        // The push ends knockbackFactor from where it was bitten; its own velocity waits.
        Assert.Equal(GameManager.Instance.knockbackFactor, Vector3.Distance(bitten, bot.transform.position), 1);
        // Exactly one damage particle is active among the pool's children.
        Assert.Equal(1, ActiveChildren(PoolManager.Instance.transform, "TakeDamageParticle"));
        Assert.Equal(2, Player.score);
    }

    [Fact]
    public void AKillRefillsStaminaScoresSpillsPotionsAndTheVictimRespawnsAway()
    {
        StartQuietRound();
        Human bot = BotInFrontOfPlayer();
        // At 25 health, one bite kills.
        bot.SetHealth(25f);
        Player.stamina = 50f;
        int potionsBefore = PoolManager.Instance.activeHealthPotionsList.Count;

        PlayerBites();

        Assert.True(bot.isDead);
        // 50 plus the kill's 25 is 75; the range up to 78 allows for the regeneration during the
        // bite's 0.35 seconds.
        Assert.InRange(Player.stamina, 75f, 78f);
        Assert.Equal(1, GameManager.Instance.playerKillCount);
        Assert.Equal(scene.gamePanel.killString, scene.gamePanel.killText.text);
        // Two cookies spill; the same bite may eat them, one point each on top of the kill's 10.
        Assert.Equal(potionsBefore + 2, PoolManager.Instance.activeHealthPotionsList.Count + Player.score - 10);
        // The victim goes back to the pool, and the pool's copy comes back as a new bot away from the player.
        Engine.Run(2f);
        Assert.False(bot.isDead);
        Assert.True(Vector2.Distance(bot.transform.position, Player.transform.position) >= 15f);
    }

    [Fact]
    public void BitesBreakACrateWhichScoresAndSpillsPotions()
    {
        StartQuietRound();
        Transform crate = PoolManager.Instance.activeCratesList[0];
        // The crate sits 1.4 below the player, within bite reach, and after one step the crate
        // pointer is parented to it.
        crate.position = Player.transform.position + new Vector3(0f, -1.4f, 0f);
        int potionsBefore = PoolManager.Instance.activeHealthPotionsList.Count;
        Engine.Step();
        Assert.True(scene.playerController.crateIndicator.gameObject.activeInHierarchy);
        Assert.Same(crate, scene.playerController.crateIndicator.parent);

        PlayerBites();
        Assert.True(scene.playerController.isFirstCrateBitten);
        Assert.False(scene.playerController.crateIndicator.gameObject.activeSelf);
        // The first bite clears the pointer and is remembered; the crate survives a second bite
        // and breaks on a third hit, applied directly with TakeDamage.
        PlayerBites();
        Assert.True(crate.gameObject.activeSelf);
        crate.GetComponent<Crate>().TakeDamage(Player);

        Assert.False(crate.gameObject.activeSelf);
        Assert.DoesNotContain(crate, PoolManager.Instance.activeCratesList);
        // Breaking the crate scores 10, shown as +10, and puts two health potions back on the
        // active list.
        Assert.Equal(10, Player.score);
        Assert.Equal("+10", scene.gamePanel.crateBonusScoreText.text);
        Assert.Equal(potionsBefore + 2, PoolManager.Instance.activeHealthPotionsList.Count);
    }

    [Fact]
    public void ScoreLevelsThePlayerUpAndGrowsIt()
    {
        StartQuietRound();
        float speed = Player.normalMovementSpeed;

        // 3 points reach level 2, whose size of 1.3 scales the body, lowers the movement speed and
        // widens the camera; the 1.1 seconds let the growth finish.
        Player.GainScore(0, 0, true, 3f);
        Engine.Run(1.1f);

        Assert.Equal(2, Player.currentLevel);
        Assert.Equal("Level 2", scene.playerController.levelBarText.text);
        Assert.Equal(1.3f, Player.bodySize, 2);
        Assert.Equal(1.3f, Player.body.localScale.x, 2);
        Assert.True(Player.normalMovementSpeed < speed);
        Assert.True(scene.gameCamera.orthographicSize > GameManager.Instance.defaultCameraOrthoSize);
        Assert.Equal(2, GameManager.Instance.playerCurrentLevel);
        Human bot = BotInFrontOfPlayer();
        PlayerBites();
        // Bite damage scales with size: 25 × 1.3 = 32.5, which leaves 67.5.
        Assert.Equal(100f - 25f * 1.3f, bot.health, 1);

        // 100 more points reach the top level, 7, where the bar reads LEVEL MAX and is full.
        Player.GainScore(0, 0, true, 100f);
        Assert.Equal(7, Player.currentLevel);
        Assert.Equal("LEVEL MAX", scene.playerController.levelBarText.text);
        Assert.Equal(1f, scene.playerController.levelBarImage.fillAmount);
    }

    [Fact]
    public void TheLeaderWearsTheCrownAndKillingItIsAKingKill()
    {
        StartQuietRound();
        Human bot = BotInFrontOfPlayer();
        // 50 points make this bot the leader, and after the growth delay only it wears the crown.
        bot.GainScore(0, 0, false, 50f);
        Engine.Run(1.1f);
        Assert.True(bot.firstRankCursor.activeSelf);
        Assert.Single(GameManager.Instance.humans, h => h.firstRankCursor.activeSelf);

        bot.SetHealth(25f);
        // With 25 health, the leader dies to this one bite.
        PlayerBites();

        Assert.Equal(scene.gamePanel.kingKillString, scene.gamePanel.killText.text);
        // A kill scores 10 per unit of the victim's size (2.8 here), besides the cookies it spills.
        Assert.InRange(Player.score, 28, 36);
    }

    [Fact]
    public void ACombinedBiteOfTwoRivalsShowsACombo()
    {
        StartQuietRound();
        Human first = Bots[0], second = Bots[1];
        // The two bots sit side by side 1.2 in front of the player, both within one bite.
        first.transform.position = Player.transform.position + new Vector3(-0.3f, -1.2f, 0f);
        second.transform.position = Player.transform.position + new Vector3(0.3f, -1.2f, 0f);

        PlayerBites();

        Assert.Equal("Combo x2", scene.gamePanel.comboCountText.text);
        // The best combo is kept in GameManager and shown as 2 on the player board.
        Assert.Equal(2, GameManager.Instance.playerMaxCombo);
        Assert.Equal("2", GameManager.Instance.playerboardComboText.text);
    }

    [Fact]
    public void ABittenCookieHealsAndScoresOnceAndTheFirstOneClearsItsPointer()
    {
        // With no cookie or crate out, the pointers wait for one.
        GameManager.Instance.healthPotionCount = 0;
        // Both counts are set to zero before StartQuietRound, so the round opens with neither
        // cookies nor crates.
        GameManager.Instance.crateCount = 0;
        StartQuietRound();
        Engine.Step();
        Assert.False(scene.playerController.healthFoodIndicator.gameObject.activeSelf);
        // One cookie is spawned by hand, 1 unit in front of the player, and the next step must
        // show its pointer.
        Transform cookie = PoolManager.Instance.Spawn("HealthPotion", Player.transform.position + new Vector3(0f, -1f, 0f), Quaternion.identity).transform;
        Engine.Step();
        Assert.True(scene.playerController.healthFoodIndicator.gameObject.activeSelf);
        Player.SetHealth(50f);

        PlayerBites();

        // From 50 health, the cookie heals 12.5 and scores one point.
        Assert.Equal(62.5f, Player.health, 1);
        Assert.Equal(1, Player.score);
        Assert.False(cookie.gameObject.activeSelf);
        Assert.True(scene.playerController.isFirstCookieBitten);
        Assert.False(scene.playerController.healthFoodIndicator.gameObject.activeSelf);
        // The first-cookie flag is also saved in PlayerPrefs as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("FirstCookieBitten"));
        Assert.Equal(1, ActiveChildren(Player.transform, "GainHealthParticle"));
    }

    [Fact]
    public void AHealthPotionHealsOnlyOncePerAttack()
    {
        StartQuietRound();
        Player.SetHealth(10f);

        // The first call with attack id 42 heals and returns 1; a repeat with the same id returns
        // 0 and heals nothing, so 10 becomes 22.5.
        Assert.Equal(1, Player.DrinkHealthPotion(42, 2));
        Assert.Equal(0, Player.DrinkHealthPotion(42, 2));
        Assert.Equal(22.5f, Player.health, 1);

        // From level 6 a heal-level-2 potion heals double.
        Player.GainScore(0, 0, false, 56f);
        Player.SetHealth(10f);
        // 56 points reach level 6, and a new attack id, 43, then heals 25, twice 12.5, taking 10
        // to 35.
        Player.DrinkHealthPotion(43, 2);
        Assert.Equal(35f, Player.health, 1);
    }

    [Fact]
    public void AStaminaPotionRestoresStamina()
    {
        StartQuietRound();
        Player.stamina = 10f;
        Transform potion = PoolManager.Instance.activeStaminaPotionsList[0];
        // The stamina potion sits 1.5 in front; biting it must lift stamina from 10 to at least 60
        // and remove it, leaving 5 of the 6.
        potion.position = Player.transform.position + new Vector3(0f, -1.5f, 0f);

        PlayerBites();

        Assert.True(Player.stamina >= 60f);
        Assert.False(potion.gameObject.activeSelf);
        Assert.Equal(5, PoolManager.Instance.activeStaminaPotionsList.Count);
    }

    [Fact]
    public void ParticlesGoBackToThePoolWhenTheyStop()
    {
        StartQuietRound();
        Player.SetHealth(50f);
        // The heal leaves its particle as a child of the player, which the loop below finds by
        // name.
        Player.DrinkHealthPotion(1, 1);
        Transform particle = null;
        for (int i = 0; i < Player.transform.childCount; i++)
        {
            if (Player.transform.GetChild(i).name == "GainHealthParticle") particle = Player.transform.GetChild(i);
        }

        // Half a second in, the particle is still playing; by one second it has stopped, gone
        // inactive and been moved back under the pool.
        Engine.Run(0.5f);
        Assert.True(particle.gameObject.activeSelf);
        Engine.Run(0.5f);

        Assert.False(particle.gameObject.activeSelf);
        Assert.Same(PoolManager.Instance.transform, particle.parent);
    }

    [Fact]
    public void StaminaRegeneratesAndADashNeedsTwoSlots()
    {
        StartQuietRound();
        Player.stamina = 49f;
        // At 49 the player is one short of the 50 a dash needs; one second of regeneration lifts
        // stamina to 55 to 56.5.
        Assert.False(Player.HaveStaminaToAttack());

        Engine.Run(1f);

        Assert.True(Player.HaveStaminaToAttack());
        Assert.InRange(Player.stamina, 55f, 56.5f);
    }

    [Fact]
    public void ATutorialBotOffScreenIsSafeFromBotsButNotFromThePlayer()
    {
        StartQuietRound();
        Human attacker = Bots[0], victim = Bots[1];

        // An off-screen tutorial bot refuses a bot's bite, so TakeDamage returns false and health
        // stays at 100, but the player's 10 lands and leaves it dead.
        victim.isSetForTutorial = true;
        victim.headAnimationRenderer.isVisible = false;
        Assert.False(victim.TakeDamage(attacker, 10f, Vector2.down));
        Assert.Equal(100f, victim.health, 1);
        Assert.True(victim.TakeDamage(Player, 10f, Vector2.down));
        Assert.True(victim.isDead);
    }

    [Fact]
    public void ThePlayerSpawnsAwayFromTheBotsWhichComeBackOutsideItsSquare()
    {
        StartQuietRound();
        // Bots 20 apart: every spot at least 12 from them has one within 15, which must go.
        List<Human> bots = Bots;
        // The bots are laid out on a grid 3 wide with 20 between points, starting at (-20, -20);
        // index i goes to column i % 3 and row i / 3, so bot 4 sits at (0, 0).
        for (int i = 0; i < bots.Count; i++) bots[i].transform.position = new Vector3(-20f + 20f * (i % 3), -20f + 20f * (i / 3), 0f);

        // Turning the player's object off and on runs its spawn again, which clears away bots
        // within 15 of the new spot.
        Player.gameObject.SetActive(false);
        Player.gameObject.SetActive(true);

        Assert.True(Bots.Count < bots.Count);
        Assert.All(Bots, b => Assert.True(Vector2.Distance(b.transform.position, Player.transform.position) >= 15f));
        // After one step the removed bots return, each outside the 15-unit square around the
        // player on at least one axis.
        Engine.Step();
        Assert.Equal(GameManager.NUMBER_OF_HUMANS - 1, Bots.Count);
        Assert.All(Bots, b => Assert.False(Mathf.Abs(b.transform.position.x - Player.transform.position.x) < 15f
            && Mathf.Abs(b.transform.position.y - Player.transform.position.y) < 15f));
    }
}
