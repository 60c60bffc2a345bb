/*
 * Holds the game's tuning values and the round's stats, and runs a round from Play to the Dead
 * panel. Awake caches wait objects, totals the level scores, builds the skin list from saved
 * state, and adds the player to the humans list shared with AIManager, so SaveManager and
 * AIManager must be awake first. StartGame fills the arena from the pools and sets the
 * round-started flag. After that, each Update tops the bots back up and marks the living leader.
 * The dead coroutine saves stats and shows the Dead panel, and a completed rewarded video is
 * routed by the placement that was stored when it was requested.
 */
using DalraVo.TransportLayer;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the game's settings, data and round state, starts a round, keeps the bots out during it
/// and ends it on the Dead panel.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    /// <summary>
    /// This count includes the player, so 9 bots are kept out.
    /// </summary>
    public const int NUMBER_OF_HUMANS = 10;
    public const float colliderResetDuration = 0.3f;

    [System.Serializable]
    public class Level
    {
        /// <summary>
        /// Each level adds to the previous total. The six levels sum to 30+60+100+150+220+300 =
        /// 860, which is what totalRequiredScoreForMaxLevel holds.
        /// </summary>
        public int extraRequiredScore;
        public float bodySize;
        public int deathPotionCount;

        public Level(int extraRequiredScore, float bodySize, int deathPotionCount)
        {
            this.extraRequiredScore = extraRequiredScore;
            this.bodySize = bodySize;
            this.deathPotionCount = deathPotionCount;
        }
    }

    [Header("Scene")]
    public Human player;
    public Toggle attackTrailToggle;
    public Text playerboardComboText;
    public Image scoreboardPlayerBackground1, scoreboardPlayerBackground2, scoreboardPlayerBackground3, scoreboardPlayerBackground4;
    public Transform gainHealthParticlePrefab;

    [Header("Arena")]
    public float min_x_position = -40f;
    public float max_x_position = 40f;
    public float min_y_position = -40f;
    public float max_y_position = 40f;
    public int crateCount = 8;
    public int staminaPotionCount = 6;
    public int healthPotionCount = 10;
    /// <summary>
    /// These masks match Scene.CrateLayer and Scene.PoolLayer.
    /// </summary>
    public LayerMask crateLayer = 1 << 8;
    public LayerMask poolLayer = 1 << 9;

    [Header("Health and Stamina")]
    public float initialMaxHealth = 100f;
    public float initialMaxHealthSlotCount = 4f;
    public float healthSlotCountPerDamage = 1f;
    public float gainHealthSlotCount = 0.5f;
    public float initialMaxStamina = 100f;
    public float initialMaxStaminaSlotCount = 4f;
    public float staminaSlotCountPerAttack = 2f;
    public float staminaSlotIncreaseForKill = 1f;
    public float staminaSlotRegenerationPerSecond = 0.25f;
    public float gainStaminaSlotCount = 2f;
    public float staminaUpdateInterval = 0.1f;
    public int maxHealthPotionCount = 3;
    public int maxStaminaPotionCount = 3;
    public float initialDeathPotionCount = 2f;

    [Header("Movement")]
    public float maxHumanMovementSpeed = 5f;
    public float minHumanMovementSpeed = 3f;
    public float slowDownMovementSpeed = 2.5f;
    public float slowSpeedFactor = 0.5f;
    public float meleeSpeedFactor = 0.6f;
    public float slowDownDuration = 0.5f;
    public float rotationSpeedFactor = 4f;

    [Header("Attack")]
    public float initialAttackDuration = 0.3f;
    public float maxAttackDuration = 0.4f;
    public float attackCooldownDuration = 0.5f;
    public float attackPositionOffset = 1f;
    public float attackDirectionAngleOffset = 0f;
    public float targetlessAttackDistance = 6f;
    public Vector2 defaultAttackTriggerOffset = new Vector2(0f, -0.6f);
    public Vector2 defaultAttackTriggerSize = new Vector2(1f, 1f);
    public Vector2 meleeAttackTriggerOffset = new Vector2(0f, -0.7f);
    public Vector2 meleeAttackTriggerSize = new Vector2(0.9f, 0.8f);
    public float knockbackFactor = 4f;
    public float knockbackDuration = 0.2f;
    public float immunityCooldown = 3f;
    public float minTargetingDistance = 4f;
    public float maxTargetingDistance = 8f;
    public float skillIncreaseFactor = 1f;
    public float skillInitialValue = 0f;

    [Header("Score and Levels")]
    public int unitGainedScore = 10;
    public float comboDuration = 2f;
    public float minBodySize = 1f;
    public float maxBodySize = 2.8f;
    public Ease levelUpScaleEase = Ease.OutBack;
    public List<Level> levels = new List<Level>
    {
        new Level(30, 1.3f, 3),
        new Level(60, 1.6f, 4),
        new Level(100, 1.9f, 5),
        new Level(150, 2.2f, 6),
        new Level(220, 2.5f, 7),
        new Level(300, 2.8f, 8)
    };

    [Header("Colors and Effects")]
    public Color nameColor = Color.white;
    public Color damageHumanColor = new Color(1f, 0.2f, 0.2f, 1f);
    public Color staminaPotionHumanColor = new Color(0.3f, 0.6f, 1f, 1f);
    public Color whiteTransparent = new Color(1f, 1f, 1f, 0f);
    public float barGlowStartDuration = 0.1f;
    public float barGlowEndDuration = 0.4f;
    public float changeColorStartDuration = 0.1f;
    public float changeColorEndDuration = 0.3f;

    [Header("Camera")]
    public float defaultCameraOrthoSize = 8f;
    public Vector3 cameraFirstPosition = new Vector3(0f, 0f, -10f);
    public float playerCameraDamping = 0.2f;

    [Header("Texts and Rewards")]
    public string outOfStaminaStr = "OUT OF STAMINA";
    public int freeSkinPieceCooldown = 6;

    [Header("Game Data")]
    public List<string> defaultSkinNameList = new List<string> { "red", "blue", "green", "yellow", "purple", "orange" };
    public List<Color> humanColorList = new List<Color>
    {
        new Color(0.9f, 0.25f, 0.25f), new Color(0.25f, 0.45f, 0.9f), new Color(0.3f, 0.8f, 0.35f),
        new Color(0.95f, 0.85f, 0.25f), new Color(0.6f, 0.3f, 0.85f), new Color(0.95f, 0.55f, 0.2f)
    };
    public List<Color> maxLevelParticleColorList = new List<Color>
    {
        new Color(1f, 0.5f, 0.5f), new Color(0.5f, 0.7f, 1f), new Color(0.55f, 1f, 0.6f),
        new Color(1f, 0.95f, 0.5f), new Color(0.8f, 0.55f, 1f), new Color(1f, 0.75f, 0.45f)
    };
    public List<SkinController> skinsList = new List<SkinController>();
    public List<SkinController> gatchaSkinsList = new List<SkinController>();
    public List<SkinController> adSkinsList = new List<SkinController>();
    public int[] gatchaSkinRarityArray;
    /// <summary>
    /// SpawnBot removes each name it hands out, so no two bots share one. A bot keeps its name
    /// across pool reuse, because names are given only when empty.
    /// </summary>
    public List<string> pNames = new List<string>
    {
        "Chomper", "Nibbles", "Gobbler", "Muncher", "Snappy", "Crunch", "Biter", "Gnash", "Fang", "Jaws",
        "Tusk", "Molar", "Chewie", "Snack", "Crumble", "Gulp", "Nosh", "Razor", "Pounce", "Scrap",
        "Brawler", "Rumble", "Bruiser", "Dasher", "Sprinter", "Zoomer", "Blitz", "Rocket", "Comet", "Bolt",
        "Pepper", "Ginger", "Nutmeg", "Biscuit", "Waffle", "Pancake", "Muffin", "Donut", "Pretzel", "Toffee",
        "Ace", "Bandit", "Captain", "Duke", "Echo", "Flash", "Ghost", "Hawk", "Icarus", "Jester"
    };

    [Header("Round")]
    [HideInInspector] public float playerDieTime, lastGameTime, playerBodySize, comboTimer;
    [HideInInspector] public int playerScore, playerKillCount, playerMaxCombo, playerHumanBiteCount, playerCurrentLevel;
    [HideInInspector] public SkinController trySkin, tempAdSkin;
    [HideInInspector] public bool isInTryMode;
    [HideInInspector] public List<SkinController> unlockedSkinList = new List<SkinController>();

    /// <summary>
    /// Built once in Awake, so changing the durations later does not change these waits.
    /// </summary>
    public WaitForSeconds staminaUpdateWFS, slowDownWFS, attackCooldownWFS, comboWFS;
    public int totalRequiredScoreForMaxLevel;

    /// <summary>
    /// Update does nothing until StartGame sets this.
    /// </summary>
    bool isRoundStarted;
    string pendingAdPlacement;

    /// <summary>
    /// The player and every bot; the same list as AIManager.humans.
    /// </summary>
    public List<Human> humans
    {
        // Because this is AIManager's own list, the player added in Awake is also seen by the AI.
        get { return AIManager.Instance.humans; }
    }

    /// <summary>
    /// True until the first round has had its tutorial; kept in PlayerPrefs.
    /// </summary>
    public bool isFirstTutorial
    {
        // When the key is absent the default is 1, so a first run reads true.
        get { return PlayerPrefs.GetInt("IsFirstTutorial", 1) == 1; }
        set { PlayerPrefs.SetInt("IsFirstTutorial", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public bool hasInternetConnection
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    private void Awake()
    {
        Instance = this;

        staminaUpdateWFS = new WaitForSeconds(staminaUpdateInterval);
        slowDownWFS = new WaitForSeconds(slowDownDuration);
        attackCooldownWFS = new WaitForSeconds(attackCooldownDuration);
        comboWFS = new WaitForSeconds(comboDuration);

        totalRequiredScoreForMaxLevel = 0;
        foreach (Level level in levels)
        {
            totalRequiredScoreForMaxLevel += level.extraRequiredScore;
        }

        CreateSkins();

        // player must already be assigned, as Scene does before activation, or null goes into the
        // shared list.
        humans.Add(player);
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps one handler attached while
        // enabled.
        TransportLayer.AdManager.RewardedVideoCompleted += OnRewardedVideoCompleted;
    }

    private void OnDisable()
    {
        TransportLayer.AdManager.RewardedVideoCompleted -= OnRewardedVideoCompleted;
    }

    private void OnApplicationPause(bool paused)
    {
        SessionCounter.Instance.OnApplicationPause(paused);
    }

    /// <summary>
    /// Default skins are always unlocked; gatcha skins of 8 pieces and ad skins start locked unless
    /// the saved state has unlocked them.
    /// </summary>
    void CreateSkins()
    {
        for (int i = 0; i < defaultSkinNameList.Count; i++)
        {
            skinsList.Add(NewSkin(defaultSkinNameList[i], defaultSkinNameList[i].ToUpper(), humanColorList[i], maxLevelParticleColorList[i]));
        }

        string[] gatchaSkinNames = { "viking", "pirate", "birdman", "fish", "L_man", "M_boy", "bomber_tomato" };
        string[] gatchaSkinHeaders = { "VIKING", "PIRATE", "BIRDMAN", "FISH", "L-MAN", "M-BOY", "BOMBER TOMATO" };
        // Skin weights sum to 100 (10+10+15+15+20+20+10), and so do the piece weights below, so
        // each weight reads as a percent chance.
        gatchaSkinRarityArray = new int[] { 10, 10, 15, 15, 20, 20, 10 };
        for (int i = 0; i < gatchaSkinNames.Length; i++)
        {
            SkinController skin = NewSkin(gatchaSkinNames[i], gatchaSkinHeaders[i], new Color(0.7f, 0.55f, 0.35f), Color.white);
            skin.gatchaSkinPieceArray = new bool[8];
            skin.gatchaSkinPieceRarityValueArray = new int[] { 20, 20, 15, 15, 10, 10, 5, 5 };
            for (int j = 0; j < 8; j++)
            {
                skin.gatchaSkinPieceSpriteList.Add(new Sprite { name = skin.skinName + "_piece" + j });
            }
            GatchaSkinStatus status = SaveManager.Instance.state.gatchaSkinStatusList.Find(x => x.skinName == skin.skinName);
            if (status != null)
            {
                status.pieces.CopyTo(skin.gatchaSkinPieceArray, 0);
            }
            // A skin stays locked while any of its 8 pieces is missing.
            skin.isLocked = System.Array.IndexOf(skin.gatchaSkinPieceArray, false) >= 0;
            skinsList.Add(skin);
            gatchaSkinsList.Add(skin);
        }

        string[] adSkinNames = { "medic", "mexican", "Xmas_deer", "asian_fighter", "monsieur", "snow" };
        string[] adSkinHeaders = { "MEDIC", "MEXICAN", "XMAS DEER", "ASIAN FIGHTER", "MONSIEUR", "SNOW" };
        int[] adWatchCounts = { 3, 3, 5, 5, 4, 4 };
        for (int i = 0; i < adSkinNames.Length; i++)
        {
            SkinController skin = NewSkin(adSkinNames[i], adSkinHeaders[i], new Color(0.85f, 0.85f, 0.85f), Color.white);
            skin.adWatchCount = adWatchCounts[i];
            skin.adWatchCooldown = 1;
            // GetInt gives 0 for a missing key, so ad skins start locked until their watch count
            // is stored.
            skin.isLocked = PlayerPrefs.GetInt("AdWatchCount" + skin.skinName) < skin.adWatchCount;
            skinsList.Add(skin);
            adSkinsList.Add(skin);
        }
    }

    SkinController NewSkin(string skinName, string header, Color skinColor, Color maxLevelParticleColor)
    {
        return new SkinController
        {
            skinName = skinName,
            header = header,
            backgroundWithBody = new Sprite { name = skinName + "_background" },
            skinColor = skinColor,
            maxLevelParticleColor = maxLevelParticleColor
        };
    }

    private void Update()
    {
        if (!isRoundStarted) return;

        SpawnMissingBots();

        Human leader = null;
        foreach (Human human in humans)
        {
            // Only active, living fighters with a positive score compete. Because of the strict >,
            // a tie keeps whoever comes first in the list. If every score is 0, there is no leader
            // and every cursor is hidden.
            if (human.gameObject.activeSelf && !human.isDead && human.score > 0 && (leader == null || human.score > leader.score)) leader = human;
        }

        foreach (Human human in humans)
        {
            // The cursor is toggled only when its state differs, so SetActive is not called on
            // every fighter each frame.
            if (human.firstRankCursor.activeSelf != (human == leader))
            {
                human.firstRankCursor.SetActive(human == leader);
            }
        }
    }

    /// <summary>
    /// Spawns bots from the pool until NUMBER_OF_HUMANS - 1 are out.
    /// </summary>
    void SpawnMissingBots()
    {
        int activeBotCount = 0;
        foreach (Human human in humans)
        {
            // Active bots that are dead still count here, so none is spawned in their place.
            if (human != player && human.gameObject.activeSelf) activeBotCount++;
        }
        // For example, with 6 active bots this tries 3 spawns, and it stops early once the pool
        // returns null.
        for (int i = activeBotCount; i < NUMBER_OF_HUMANS - 1; i++)
        {
            if (SpawnBot() == null) break;
        }
    }

    Human SpawnBot()
    {
        GameObject bot = PoolManager.Instance.Spawn("Human", Vector3.zero, Quaternion.identity);
        if (bot == null) return null;

        Human human = bot.GetComponent<Human>();
        // Only a bot's first spawn takes a name.
        if (string.IsNullOrEmpty(human.humanName))
        {
            int index = Random.Range(0, pNames.Count);
            human.SetName(pNames[index]);
            pNames.RemoveAt(index);
        }
        if (!humans.Contains(human))
        {
            humans.Add(human);
        }
        return human;
    }

    /// <summary>
    /// Play: starts a round on the Game panel with the bots, crates and potions out, and
    /// places the player; the first round opens the tutorial over it.
    /// </summary>
    public void StartGame()
    {
        isInTryMode = trySkin != null;

        playerDieTime = 0f;
        lastGameTime = 0f;
        playerScore = 0;
        playerKillCount = 0;
        playerMaxCombo = 0;
        playerHumanBiteCount = 0;
        playerCurrentLevel = 1;
        playerBodySize = minBodySize;
        comboTimer = 0f;

        // Read now, before any panel changes, so this round knows whether to open the tutorial.
        bool showTutorial = isFirstTutorial;

        UIManager.Instance.ShowPanel(Panel.Type.Game, false, false);

        // Switching the player off here and on below re-runs its OnEnable at the start of each
        // round.
        player.gameObject.SetActive(false);

        // These loops have empty bodies. Each stops when the target count is met or the pool
        // returns null.
        while (PoolManager.Instance.activeCratesList.Count < crateCount && SpawnInArena("Crate") != null) { }
        while (PoolManager.Instance.activeStaminaPotionsList.Count < staminaPotionCount && SpawnInArena("StaminaPotion") != null) { }
        // The first-cookie pointer needs a cookie out from the start.
        while (PoolManager.Instance.activeHealthPotionsList.Count < healthPotionCount && SpawnInArena("HealthPotion") != null) { }

        SpawnMissingBots();

        player.gameObject.SetActive(true);
        player.pController.comboAttackCount = 0;
        isRoundStarted = true;

        if (showTutorial)
        {
            UIManager.Instance.ShowPanel(Panel.Type.Tutorial, true, true);
        }
    }

    GameObject SpawnInArena(string tag)
    {
        Vector2 position;
        do
        {
            // Positions lie 5 units inside the arena edges: with the defaults, x and y are each
            // within -35 to 35.
            position.x = Random.Range(min_x_position + 5, max_x_position - 5);
            position.y = Random.Range(min_y_position + 5, max_y_position - 5);
        }
        while (Physics2D.OverlapCircle(position, 3f, crateLayer | poolLayer) != null);

        return PoolManager.Instance.Spawn(tag, position, Quaternion.identity);
    }

    /// <summary>
    /// Runs as a coroutine of the dying player's Human: saves the round's stats, ends try mode,
    /// captures the screen and shows the Dead panel.
    /// </summary>
    public IEnumerator GetDeadSceneCourutine()
    {
        SaveState state = SaveManager.Instance.state;
        state.lastKill = playerKillCount;
        state.lastScore = playerScore;
        // The cast truncates, so 47.9 s is saved as 47.
        state.lastSurviveTime = (int)playerDieTime;
        state.lastMaxCombo = playerMaxCombo;
        // Each best value is raised only when the last value beats it.
        state.bestKill = state.lastKill > state.bestKill ? state.lastKill : state.bestKill;
        state.bestScore = state.lastScore > state.bestScore ? state.lastScore : state.bestScore;
        state.bestSurviveTime = state.lastSurviveTime > state.bestSurviveTime ? state.lastSurviveTime : state.bestSurviveTime;
        state.bestMaxCombo = state.lastMaxCombo > state.bestMaxCombo ? state.lastMaxCombo : state.bestMaxCombo;
        SaveManager.Instance.Save();

        trySkin = null;
        isInTryMode = false;

        CaptureScreenshot.instance.TakeScreenshot();

        UIManager.Instance.ShowPanel(Panel.Type.Dead, false, false);
        DeadPanel deadPanel = UIManager.Instance.deadPanel;
        deadPanel.WriteLastScores();
        deadPanel.WriteBestScores();
        deadPanel.ShowRandomLockedSocialButton();
        // The coroutine finishes when the skin button animation does.
        yield return deadPanel.SetSkinButtonAnimation();
    }

    /// <summary>
    /// Shows a rewarded video; its reward goes to what the placement names.
    /// </summary>
    public void ShowIncentivizedAd(string placement)
    {
        pendingAdPlacement = placement;
        // The first rewarded ad unit is always shown, whatever the placement.
        TransportLayer.AdManager.ShowRewardedVideo(TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id);
    }

    void OnRewardedVideoCompleted(string adUnitId)
    {
        // The placement is cleared before acting on it, so a later completion without a new
        // request grants nothing.
        string placement = pendingAdPlacement;
        pendingAdPlacement = null;

        if (placement == "freeSkinPiece")
        {
            UIManager.Instance.deadPanel.GainRandomNewSkinPiece();
        }
        else if (placement == "skinAd" && tempAdSkin != null)
        {
            StartCoroutine(UIManager.Instance.skinsPanel.OnSkinAdWatched());
        }
    }

    public int ChooseRandomGatchaSkinIndex(int[] rarityArray)
    {
        return ChooseWeightedIndex(rarityArray);
    }

    public int ChooseRandomGatchaSkinPieceIndex(int[] rarityValueArray)
    {
        return ChooseWeightedIndex(rarityValueArray);
    }

    /// <summary>
    /// Picks an index with a chance in proportion to its weight.
    /// </summary>
    int ChooseWeightedIndex(int[] weights)
    {
        int total = 0;
        foreach (int weight in weights)
        {
            total += weight;
        }

        // Random.Range with ints excludes the upper bound. For example, with piece weights
        // 20,20,15,… a roll of 45 becomes 25 after the first weight and 5 after the second, and 5
        // < 15 picks index 2. If every weight is 0, the roll is 0, nothing exceeds it, and the
        // last index is returned.
        int roll = Random.Range(0, total);
        for (int i = 0; i < weights.Length; i++)
        {
            if (roll < weights[i]) return i;
            roll -= weights[i];
        }
        return weights.Length - 1;
    }

    /// <summary>
    /// Unlocks every locked gatcha skin with all its pieces and every locked ad skin whose watch
    /// count is reached; unlockedSkinList then holds only what this check unlocked, each put onto
    /// the SkinUnlock panel.
    /// </summary>
    public void CheckUnlockedSkin()
    {
        // Cleared first, so the list holds only skins unlocked by this call.
        unlockedSkinList.Clear();
        foreach (SkinController skin in gatchaSkinsList)
        {
            if (skin.isLocked && System.Array.IndexOf(skin.gatchaSkinPieceArray, false) < 0)
            {
                Unlock(skin);
            }
        }

        foreach (SkinController skin in adSkinsList)
        {
            if (skin.isLocked && PlayerPrefs.GetInt("AdWatchCount" + skin.skinName) >= skin.adWatchCount)
            {
                Unlock(skin);
            }
        }
    }

    void Unlock(SkinController skin)
    {
        skin.isLocked = false;
        unlockedSkinList.Add(skin);
        // Each unlocked skin starts its own unlock-screen coroutine at once.
        StartCoroutine(UIManager.Instance.skinUnlockPanel.SetSkinUnlockScreen(skin));
    }
}
