/*
 * Builds the arena scene in code. It creates each manager, the camera, the player, the UI panels
 * and the pooled prefabs, and fills in the references between them. All of this is built inactive
 * and registered in a roots list, then Load activates the roots in the order they were created.
 * That order matters: GameManager.Awake reads SaveManager.Instance and AIManager.Instance, so
 * those two come first. The player, the prefab holder and the two indicator roots stay out of that
 * list, so Load leaves them inactive.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CnControls;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStandardAssets._2D;

/// <summary>
/// Plays the engine's part of loading the arena scene: builds every object the scene would hold,
/// wires the references the inspector would, and activates them, managers first. The player stays
/// inactive until Play (GameManager.StartGame).
/// </summary>
public class Scene
{
    /// <summary>
    /// These layer numbers match GameManager's masks, crateLayer (1 &lt;&lt; 8) and poolLayer (1
    /// &lt;&lt; 9). SpawnInArena uses those masks to keep new spawns apart, so both sides must
    /// change together.
    /// </summary>
    public const int CrateLayer = 8;
    public const int PoolLayer = 9;

    public Camera gameCamera;
    public Human player;
    public PlayerController playerController;
    public Panel firstPanel, lockPanel;
    public GamePanel gamePanel;
    public DeadPanel deadPanel;
    public SkinsPanel skinsPanel;
    public SkinUnlockPanel skinUnlockPanel;
    public ScreenshotPanel screenshotPanel;
    public TutorialPanel tutorialPanel;
    public ColorSelector colorSelector;
    public ChangeScaleForButton playButton;

    /// <summary>
    /// Objects created by Root, activated by Load in insertion order, so a manager listed earlier
    /// wakes before the ones after it.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// An inactive holder that is not in roots, so the prefab templates under it stay inactive and
    /// only pool copies come alive.
    /// </summary>
    Transform prefabs;

    /// <summary>Loads a fresh scene: whatever the engine held before is destroyed.</summary>
    public static Scene Load()
    {
        Engine.Reset();
        // Zeroes the joystick axes so steering left by an earlier run does not carry into the new
        // scene.
        CnInputManager.SetAxis("Horizontal", 0f);
        CnInputManager.SetAxis("Vertical", 0f);
        Scene scene = new Scene();
        scene.Build();
        // Activating a root runs its components' Awake and OnEnable now, in this list order.
        foreach (GameObject root in scene.roots) root.SetActive(true);
        return scene;
    }

    GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the child's local values, so it sits at its parent's origin.
        go.transform.SetParent(parent, false);
        return go;
    }

    static T Child<T>(string name, Transform parent) where T : Component, new()
    {
        return Child(name, parent).AddComponent<T>();
    }

    void Build()
    {
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        prefabs = holder.transform;

        // SaveManager and AIManager must be created before GameManager, because GameManager.Awake
        // reads SaveManager.Instance.state and adds the player to AIManager.Instance.humans.
        SaveManager saveManager = Root("SaveManager").AddComponent<SaveManager>();
        AIManager aiManager = Root("AIManager").AddComponent<AIManager>();
        GameManager gameManager = Root("GameManager").AddComponent<GameManager>();
        UIManager uiManager = Root("UIManager").AddComponent<UIManager>();
        Root("CaptureScreenshot").AddComponent<CaptureScreenshot>();
        PoolManager poolManager = Root("PoolManager").AddComponent<PoolManager>();

        GameObject cameraObject = Root("Main Camera");
        gameCamera = cameraObject.AddComponent<Camera>();
        Follow2DCamera follow = cameraObject.AddComponent<Follow2DCamera>();

        // The player is a root object that Play activates.
        GameObject playerObject = new GameObject("You");
        // Because it is built with new GameObject rather than Root, it is not in roots. Load
        // leaves it off, and StartGame turns it on.
        playerObject.SetActive(false);
        player = BuildHuman(playerObject, "You");
        playerController = playerObject.AddComponent<PlayerController>();
        playerController.gameCamera = gameCamera;
        playerController.playerHuman = player;
        playerController.minZoomValue = 12f;
        playerController.initialZoomFactor = 8f;
        // The camera follows the player's transform.
        follow.target = playerObject.transform;

        // This has to come after playerController is created, because BuildUi fills the
        // controller's level bar, buttons and indicators.
        BuildUi(uiManager, gameManager);

        GameObject botObject = Child("Bot", prefabs);
        // The empty name lets GameManager.SpawnBot give each pooled bot a name from its list the
        // first time it spawns.
        BuildHuman(botObject, "");
        botObject.AddComponent<Brain>().movementDecisionRate = 2f;

        // With NUMBER_OF_HUMANS at 10, this makes 9 bots, which is exactly the count
        // SpawnMissingBots keeps out. A bigger target would stop at the pool size.
        AddPool(poolManager, "Human", botObject, GameManager.NUMBER_OF_HUMANS - 1);
        // StartGame fills the arena only until a pool's Spawn returns null. Crate (8) and stamina
        // (6) match crateCount and staminaPotionCount. The 60 health potions cover the 10 placed
        // at start plus those that broken crates spill.
        AddPool(poolManager, "HealthPotion", BuildHealthPotion(), 60);
        AddPool(poolManager, "StaminaPotion", BuildStaminaPotion(), 6);
        AddPool(poolManager, "Crate", BuildCrate(), 8);
        AddPool(poolManager, "TakeDamageParticle", BuildParticle("TakeDamageParticle", 0.5f), 20);
        GameObject gainHealthParticle = BuildParticle("GainHealthParticle", 0.8f);
        AddPool(poolManager, "GainHealthParticle", gainHealthParticle, 20);

        // Set before Load activates the roots, because GameManager.Awake adds this player to the
        // shared humans list.
        gameManager.player = player;
        gameManager.gainHealthParticlePrefab = gainHealthParticle.transform;
    }

    static void AddPool(PoolManager poolManager, string tag, GameObject prefab, int size)
    {
        poolManager.pools.Add(new PoolManager.Pool { tag = tag, prefab = prefab, size = size });
    }

    /// <summary>
    /// The fighter's layout: the body (tag "Body", the body collider) carries the attack trigger
    /// and the Spine head, so both turn and grow with it.
    /// </summary>
    static Human BuildHuman(GameObject go, string humanName)
    {
        Transform root = go.transform;
        // Components are added while the object is inactive (the player is off, and bots sit under
        // the inactive holder), so Human's Awake runs only later, after every field below is set.
        go.AddComponent<Rigidbody2D>();
        Target target = go.AddComponent<Target>();
        target.targetType = Target.TargetType.Human;

        GameObject bodyObject = Child("Body", root);
        bodyObject.tag = "Body";
        CircleCollider2D bodyCollider = bodyObject.AddComponent<CircleCollider2D>();
        bodyCollider.radius = 0.5f;

        GameObject attackObject = Child("AttackTrigger", bodyObject.transform);
        BoxCollider2D attackTrigger = attackObject.AddComponent<BoxCollider2D>();
        attackTrigger.isTrigger = true;
        attackObject.AddComponent<AttackTrigger>();
        // The attack trigger starts off.
        attackObject.SetActive(false);

        SkeletonAnimation head = Child<SkeletonAnimation>("Head", bodyObject.transform);
        // The head's skeleton animation gets a MeshRenderer on the same object.
        head.gameObject.AddComponent<MeshRenderer>();

        Transform container = Child("Container", root).transform;
        GameObject bars = Child("Bars", container);

        GameObject cursor = Child("FirstRankCursor", container);
        // Hidden until GameManager.Update picks this fighter as the leader.
        cursor.SetActive(false);

        GameObject maxLevelParent = Child("MaxLevelParticleParent", root);
        GameObject maxLevelParticle = Child("MaxLevelParticle", maxLevelParent.transform);
        maxLevelParticle.AddComponent<ParticleSystem>();
        maxLevelParent.SetActive(false);

        Human human = go.AddComponent<Human>();
        human.selfTarget = target;
        human.body = bodyObject.transform;
        human.container = container;
        human.defenseShieldTransform = Child("DefenseShield", root).transform;
        human.bodyCollider = bodyCollider;
        human.attackTrigger = attackTrigger;
        human.headAnimation = head;
        human.barsContainer = bars;
        human.firstRankCursor = cursor;
        human.maxLevelParticle = maxLevelParticle;
        human.healthBar = Child<SpriteRenderer>("HealthBar", bars.transform);
        human.staminaBar = Child<SpriteRenderer>("StaminaBar", bars.transform);
        human.staminaBarBackground = Child<SpriteRenderer>("StaminaBarBackground", bars.transform);
        human.healthGlow = Child<SpriteRenderer>("HealthGlow", bars.transform);
        human.staminaGlow = Child<SpriteRenderer>("StaminaGlow", bars.transform);
        human.waterIcon = Child<SpriteRenderer>("WaterIcon", container);
        human.playerName = Child<TextMesh>("PlayerName", container);
        human.playerName.gameObject.AddComponent<MeshRenderer>();
        human.indicatorText = Child<TextMesh>("IndicatorText", container);
        human.indicatorText.gameObject.AddComponent<MeshRenderer>();
        human.trail = Child<TrailRenderer>("Trail", root);

        human.humanName = humanName;
        // For bots this is empty until SpawnBot sets a name.
        human.playerName.text = humanName;
        return human;
    }

    GameObject BuildHealthPotion()
    {
        GameObject go = Child("HealthPotion", prefabs);
        go.tag = "HealthPotion";
        // It stays on the default layer, so SpawnInArena's overlap test, which checks only crate
        // and pool layers, ignores health potions.
        go.AddComponent<CircleCollider2D>().radius = 0.4f;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<HealthPotion>();
        return go;
    }

    GameObject BuildStaminaPotion()
    {
        GameObject go = Child("StaminaPotion", prefabs);
        go.tag = "Pool";
        // Tagged "Pool" and put on PoolLayer, so other spawns keep 3 units away from it.
        go.layer = PoolLayer;
        go.AddComponent<CircleCollider2D>().radius = 1f;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<StaminaPotion>();
        return go;
    }

    GameObject BuildCrate()
    {
        GameObject go = Child("Crate", prefabs);
        go.tag = "Crate";
        go.layer = CrateLayer;
        go.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Target>().targetType = Target.TargetType.Crate;
        go.AddComponent<Crate>();
        return go;
    }

    GameObject BuildParticle(string name, float duration)
    {
        GameObject go = Child(name, prefabs);
        ParticleSystem.MainModule main = go.AddComponent<ParticleSystem>().main;
        // The main module is a struct, but setting a property through it writes through to the
        // particle system.
        main.duration = duration;
        go.AddComponent<ParticleDespawner>();
        return go;
    }

    void BuildUi(UIManager uiManager, GameManager gameManager)
    {
        Transform canvas = Root("Canvas").transform;

        firstPanel = Child<Panel>("FirstPanel", canvas);
        firstPanel.panelType = Panel.Type.First;
        playButton = Child<ChangeScaleForButton>("PlayButton", firstPanel.transform);
        playButton.gameObject.AddComponent<Button>();
        playButton.scaleFactor = 0.9f;
        colorSelector = Child<ColorSelector>("ColorSelector", firstPanel.transform);

        lockPanel = Child<Panel>("LockUIPanel", canvas);
        lockPanel.panelType = Panel.Type.LockUI;

        gamePanel = Child<GamePanel>("GamePanel", canvas);
        gamePanel.panelType = Panel.Type.Game;

        deadPanel = Child<DeadPanel>("DeadPanel", canvas);
        deadPanel.panelType = Panel.Type.Dead;
        deadPanel.skinPieceNotification = Child("SkinPieceNotification", deadPanel.transform).AddComponent<RectTransform>();
        deadPanel.skinPieceNotification.anchoredPosition = new Vector2(800f, 0f);
        deadPanel.skinNotificationImage = Child<Image>("SkinNotificationImage", deadPanel.skinPieceNotification);
        deadPanel.skinNotificationImage.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(200f, 400f);
        deadPanel.skinNotificationImage.gameObject.AddComponent<GridLayoutGroup>();
        // Eight piece images, one for each of the 8 pieces that every gatcha skin in GameManager
        // has.
        for (int i = 0; i < 8; i++) Child<Image>("Piece" + i, deadPanel.skinNotificationImage.transform);

        skinsPanel = Child<SkinsPanel>("SkinsPanel", canvas);
        skinsPanel.panelType = Panel.Type.Skins;
        skinsPanel.proSkinsAnchoredPosX = -1080f;

        skinUnlockPanel = Child<SkinUnlockPanel>("SkinUnlockPanel", canvas);
        skinUnlockPanel.panelType = Panel.Type.SkinUnlock;

        screenshotPanel = Child<ScreenshotPanel>("ScreenshotPanel", canvas);
        screenshotPanel.panelType = Panel.Type.Screenshot;

        tutorialPanel = Child<TutorialPanel>("TutorialPanel", canvas);
        tutorialPanel.panelType = Panel.Type.Tutorial;
        tutorialPanel.isAlwaysPopup = true;
        tutorialPanel.attackString = "Hold the attack button to bite!";
        tutorialPanel.sprintString = "Tap the skill button to dash!";

        // Fill runs after the fields set by hand above, so it leaves those alone and creates only
        // what is still null.
        foreach (MonoBehaviour ui in new MonoBehaviour[] { firstPanel, lockPanel, gamePanel, deadPanel, skinsPanel, skinUnlockPanel, screenshotPanel, tutorialPanel, colorSelector })
        {
            Fill(ui);
        }
        // These objects exist only because Fill created them, so these lines must come after the
        // Fill loop.
        gamePanel.dashButtonGlowImage.gameObject.SetActive(false);
        gamePanel.waterIconImage.gameObject.SetActive(false);
        deadPanel.errorPopup.SetActive(false);
        // The ad views sit inside the watch-ad panel, the countdown inside the waiting view.
        foreach (Component part in new Component[] { skinsPanel.skinAdReadyPanel.transform, skinsPanel.skinAdWaitingPanel.transform, skinsPanel.skinAdWatchCountText, skinsPanel.skinAdPanelCharacterAnimation })
        {
            // Fill made each of these a direct child of the skins panel; here they are moved under
            // the watch-ad panel.
            part.transform.SetParent(skinsPanel.watchSkinAdPanel.transform);
        }
        skinsPanel.skinAdCooldownText.transform.SetParent(skinsPanel.skinAdWaitingPanel.transform);
        skinsPanel.skinAdWaitDescriptionText.transform.SetParent(skinsPanel.skinAdWaitingPanel.transform);
        skinsPanel.watchSkinAdPanel.SetActive(false);
        skinsPanel.trySkinPanel.SetActive(false);
        tutorialPanel.tutorialPlayer.gameObject.SetActive(false);
        // colorSelector is not a Panel, so it is neither registered with UIManager nor given a
        // filterImage to hide.
        foreach (Panel panel in new Panel[] { firstPanel, lockPanel, gamePanel, deadPanel, skinsPanel, skinUnlockPanel, screenshotPanel, tutorialPanel })
        {
            panel.filterImage.SetActive(false);
            uiManager.panels.Add(panel);
        }

        uiManager.gamePanel = gamePanel;
        uiManager.deadPanel = deadPanel;
        uiManager.skinsPanel = skinsPanel;
        uiManager.skinUnlockPanel = skinUnlockPanel;
        uiManager.tutorialPanel = tutorialPanel;

        Transform scoreboard = Child("Scoreboard", gamePanel.transform).transform;
        gameManager.attackTrailToggle = Child<Toggle>("AttackTrailToggle", canvas);
        gameManager.attackTrailToggle.isOn = true;
        gameManager.playerboardComboText = Child<Text>("PlayerboardComboText", scoreboard);
        gameManager.scoreboardPlayerBackground1 = Child<Image>("ScoreboardPlayerBackground1", scoreboard);
        gameManager.scoreboardPlayerBackground2 = Child<Image>("ScoreboardPlayerBackground2", scoreboard);
        gameManager.scoreboardPlayerBackground3 = Child<Image>("ScoreboardPlayerBackground3", scoreboard);
        gameManager.scoreboardPlayerBackground4 = Child<Image>("ScoreboardPlayerBackground4", scoreboard);

        Transform controls = Child("Controls", gamePanel.transform).transform;
        playerController.levelBarImage = Child<Image>("LevelBar", controls);
        playerController.levelBarText = Child<Text>("LevelBarText", controls);
        playerController.meleeAttackGlowImage = Child<Image>("MeleeAttackGlow", controls);
        playerController.skillButton = Child<Button>("SkillButton", controls);

        // The pointers over the nearest cookie and crate; PlayerController parents them to it.
        playerController.healthFoodIndicator = Root("HealthFoodIndicator").transform;
        playerController.healthFoodIndicator.localPosition = new Vector3(0f, 1.5f, 0f);
        playerController.healthFoodArrow = Child("HealthFoodArrow", playerController.healthFoodIndicator).transform;
        playerController.crateIndicator = Root("CrateIndicator").transform;
        playerController.crateIndicator.localPosition = new Vector3(0f, 2f, 0f);
        playerController.crateArrow = Child("CrateArrow", playerController.crateIndicator).transform;
        // Taken back out of roots, so Load leaves both indicators inactive.
        roots.Remove(playerController.healthFoodIndicator.gameObject);
        roots.Remove(playerController.crateIndicator.gameObject);
    }

    /// <summary>
    /// Fills every unset UI reference with a new child carrying the right component, as the
    /// scene's plain UI objects would.
    /// </summary>
    static void Fill(MonoBehaviour ui)
    {
        // The loop walks from the concrete type up to just below MonoBehaviour. DeclaredOnly makes
        // each field come up once, at the level that declares it, so inherited Panel fields such
        // as filterImage get filled too. Private fields are skipped.
        for (Type type = ui.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // GetValue returns object, so this is a plain reference test. Any reference
                // already assigned, including by hand above, is kept.
                if (field.GetValue(ui) != null) continue;
                // Fields of other types, such as strings or numbers, are left as they are.
                if (field.FieldType == typeof(GameObject))
                {
                    field.SetValue(ui, Child(field.Name, ui.transform));
                }
                else if (field.FieldType == typeof(Sprite))
                {
                    field.SetValue(ui, new Sprite { name = field.Name });
                }
                else if (typeof(Component).IsAssignableFrom(field.FieldType))
                {
                    GameObject child = Child(field.Name, ui.transform);
                    // The component type is known only at run time, so the generic AddComponent is
                    // closed over the field's type through reflection.
                    MethodInfo add = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(field.FieldType);
                    field.SetValue(ui, add.Invoke(child, null));
                }
            }
        }
    }
}
