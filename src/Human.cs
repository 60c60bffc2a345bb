/*
 * Runs one arena creature, which is the player when a PlayerController sits on the same object and
 * otherwise a bot steered by a Brain. It handles spawning, health and stamina bars, levelling and
 * body growth, dash and melee attacks, damage, knockback, death and potion pickups. Awake caches
 * components once. OnEnable runs ResetValues, picks a spawn point and a skin, and for bots rolls a
 * starting score and whether to hunt the player. Update copies movement from the controller or the
 * Brain, picks idle or walk animations and regenerates stamina; FixedUpdate moves a dash and ends
 * any attack once attackFinishTime passes. Coroutine and tween handles are kept in fields so each
 * restart can kill the earlier run first.
 */
using DG.Tweening;
using Firebase.Analytics;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets._2D;

public class Human : MonoBehaviour
{
    Color transparent = new Color(0f, 0f, 0f, 0f);


    /* Public Variables*/

    [Header("Information")]
    public string humanName;
    public string equippedSkinName;
    public Vector3 nearestPotion;
    public bool playWithRandomSkin;
    /// <summary>
    /// Set only for bots in OnEnable; while true, GetNearestHuman picks the player whatever the
    /// distance, until StopTargetingPlayer clears it.
    /// </summary>
    public bool playerTargeter;

    [Header("Components")]
    public PlayerController pController;
    /// <summary>
    /// The bars are sliced sprites whose width in slots is value / max * the initial slot count, so
    /// their full width stays fixed as the maxima grow with level.
    /// </summary>
    public SpriteRenderer healthBar, staminaBar, staminaBarBackground, healthGlow, staminaGlow, waterIcon;
    public TextMesh indicatorText;

    [SpineEvent("", "", true, false)]
    public string openMouthEvent;
    [SpineEvent("", "", true, false)]
    public string closeMouthEvent;
    [SpineEvent("", "", true, false)]
    public string dashFinishEvent;

    [HideInInspector]
    public Rigidbody2D rgbd;

    [HideInInspector]
    public Vector3 shieldAttackPosition;
    [HideInInspector]
    public float health, maxHealth, stamina, maxStamina, attackFinishTime;
    [HideInInspector]
    public Target currentTarget;
    [HideInInspector]
    public List<Collider2D> collidersInAttack;
    [HideInInspector]
    public bool isRotationLerpEnabled, isSetForTutorial;
    [HideInInspector]
    public Vector2 attackDirection;
    [HideInInspector]
    public Renderer headAnimationRenderer;

    public Human nearestHuman;
    public Target selfTarget;

    public GameObject firstRankCursor, barsContainer, maxLevelParticle;
    public Transform body, container, defenseShieldTransform;
    Transform closestHumanToSpawn;
    public SkeletonAnimation headAnimation;
    public BoxCollider2D attackTrigger;
    public CircleCollider2D bodyCollider;
    public TextMesh playerName;
    public TrailRenderer trail;
    public Vector2 lastDirection, velocity;

    public float currentMovementSpeed, normalMovementSpeed;
    [HideInInspector]
    public float bodySize, attackStartDuration, attackStartDuration2, skillValue, immunityTimer, attackDamage, attackDuration;
    public int score, skinId, humanId, currentLevel;
    public bool isAttacking, isStartingAttack, isDead, canTakeDamage, canAttack, isReviving, hasShield, usingDefenseSkill, isSlowedDown, usingSkill, canUseSkill;


    /* Private Variables*/

    Follow2DCamera f2dc;
    Color tempNameColor, humanColor, defaultBonusTextColor, maxLevelParticleColor;
    /// <summary>
    /// drunkHealthPotionInCurrentAttack and isDashAttack are cleared or set per attack;
    /// isDashAttack decides which branches of FixedUpdate and FinishAttack run.
    /// </summary>
    bool maxPotionIndicatorShown, drunkHealthPotionInCurrentAttack, inPotionCooldown, inSkillCooldown, isDashAttack, isFirstUpdate, isFirstEnablePassed;
    /// <summary>
    /// defaultSkinIndex indexes the colour lists that run parallel to
    /// GameManager.defaultSkinNameList; the two renderer orders are set in Start.
    /// </summary>
    int tryCount, healthPotionCount, staminaPotionCount, thisLevelScore, tempLevelScore, currentDeathPotionCount, defaultSkinIndex, defaultOrderOfRenderer, dashOrderOfRenderer;
    bool canSpawn, isTargetLocked, isTargetlessAttack;
    Brain brain;
    Vector2 newPosition;
    /// <summary>
    /// dist holds the result of the last FindClosestHuman call, which the player spawn loop in
    /// OnEnable reads; speedFactor multiplies normalMovementSpeed every frame.
    /// </summary>
    float dist, speedFactor, staminaRegeneration, defaultBodyColliderRadius, skillTime, takeDamageShapeRadius, skillCooldownTime, attackDistance, staminaPerAttack, skillIncrease, trailTime;
    Vector3 shieldIdlePosition, shieldIdleRotation, shieldAttackRotation, bodyAttackRotation, tempCursorPosition, attackPosition, attackUnitVector, defaultBonusTextPos;
    Collider2D defenseShieldCollider;
    public SkinController equippedSkin;
    Spine.Slot jazzEar, jazzEar2, jazzEyebrowSingle, jazzBody, jazzBodySecondColor, jazzLeg2, jazzLeg, jazzHand, flagWalkingSlot, flagPoleSlot, flagIdleSlot;
    /// <summary>
    /// Each handle is stopped before its coroutine is started again, and ResetValues stops most of
    /// them, so an old run cannot fire after a restart.
    /// </summary>
    Coroutine throwCompleteCoroutine, slowDownCoroutine, dashAttackCooldownCoroutine, targetLockCoroutine, potionCooldownsCoroutine, skillCoroutine, staminaUpdateCoroutine;
    Coroutine comboCoroutine, playerTargetingCoroutine, bonusScoreTextAnimCoroutine;
    Coroutine openMouthCoroutine, closeMouthCoroutine, dashFinishCoroutine, meleeCompleteCoroutine;
    Collider2D[] targets;
    /// <summary>
    /// Tween handles are kept for the same reason: each one is killed before it is rebuilt, so only
    /// one animation drives a given value.
    /// </summary>
    Sequence potionCooldownsSequence, indicatorTextSequence, dashSpeedSequence, damageColorChangeSequence, healthGlowSequence, staminaGlowSequence, waterIconSequence;
    Tween afterAttackSpeedFactorTween, skillCooldownTween, skillInUseTween, knockbackTween, bodyColliderResetTween, trailTimeTween, maxLevelParticleTween;
    ParticleSystem maxLevelParticleSystem;
    ParticleSystem.MainModule skillParticleMainModule, pointsMainModule, ccwMainModule, maxLevelParticleMain;
    Gradient trailGradient;
    ParticleSystem.MinMaxCurve takeDamageMainMinMaxCurve;
    Human newTargetHuman;

    // GAINED SCORE
    [HideInInspector]
    public int comboAttackCount;
    int tempGainedScore;
    Vector2 tempHealthSize, tempHealthPosition, tempStaminaSize, tempStaminaPosition;
    Vector3 tempScale, tempPosition;

    ParticleSystem takeDamageParticleSystem;
    ParticleSystem.MainModule takeDamageParticleMain;
    ParticleSystem.ShapeModule takeDamageParticleShape;

    // KNOCKBACK
    Vector3 knockbackDirection, knockbackTargetPosition;
    /// <summary>
    /// Reused by DivideIntoPotions to hold the potions spawned on death; it is reallocated on every
    /// call.
    /// </summary>
    GameObject[] pieceList;
    float baseDegree, degree;
    Vector3 dragPositionVector, tempPiecePosition;
    HealthPotion tempHealthPotion;
    Transform gainHealthParticle;

    private void Awake()
    {
        headAnimationRenderer = headAnimation.GetComponent<Renderer>();

        maxLevelParticleSystem = maxLevelParticle.GetComponent<ParticleSystem>();
        maxLevelParticleMain = maxLevelParticleSystem.main;

        trailGradient = new Gradient();

        targets = new Collider2D[GameManager.NUMBER_OF_HUMANS];
        collidersInAttack = new List<Collider2D>();
        // The list must exist before OnEnable runs ResetValues, which clears it.
        drunkHealthPotionIdList = new List<int>();

        pController = GetComponent<PlayerController>();
        // Player only: the indicator text is drawn above the other sprites, and the camera
        // follower is cached because ResetValues and StartDashAttack change its damping.
        if (pController != null) { indicatorText.GetComponent<MeshRenderer>().sortingOrder = 10; f2dc = pController.gameCamera.transform.GetComponent<Follow2DCamera>(); }

        // Dashes shrink the body collider to zero, and ResetCollidersAfterAttack tweens it back to
        // this remembered radius.
        defaultBodyColliderRadius = bodyCollider.radius;
        // FinishAttack fades trail.time to zero after a dash, so the original length is kept here
        // and restored on the next dash and in ResetValues.
        trailTime = trail.time;
        score = 0;

        playerName.GetComponent<MeshRenderer>().sortingOrder = 10;

        brain = GetComponent<Brain>();

        rgbd = GetComponent<Rigidbody2D>();

        // The player always has humanId 0; a bot gets a random skin as soon as it is created,
        // which OnEnable only re-rolls 5% of the time.
        if (pController != null) { humanId = 0; }
        else { SetRandomSkin(); }

        hasShield = true;
    }

    /// <summary>
    /// For a bot, the very first enable only sets isFirstEnablePassed, because Awake has already
    /// chosen its skin; every later enable runs the full setup. The player runs it on every enable.
    /// </summary>
    public void OnEnable()
    {
        if (isFirstEnablePassed || pController != null)
        {
            // ResetValues must run first because it sets score to 0 and currentLevel to 1; the
            // starting score rolled below is applied on top of that.
            ResetValues();

            if (pController == null)
            {
                // About 5% of re-enabled bots get a new name and skin.
                if (Random.Range(0, 100) < 5)
                {
                    SetRandomName();
                    SetRandomSkin();
                }

                isFirstUpdate = true;

                // A higher player score lowers the upper bound of the roll, which makes strong
                // bots more likely. Example: player score 10000 gives 100 - 20 = 80, so the roll
                // is 0–79 and a high-level bot comes up 5 times in 80. From a player score of
                // 20000 up, the bound is clamped at 60. A dead player gives the plain 0–99 roll.
                int probCount = 0;
                if (GameManager.Instance.player.isDead) { probCount = Random.Range(0, 100); }
                else { probCount = Random.Range(0, Mathf.Clamp(100 - GameManager.Instance.player.score / 500, 60, 100)); }


                if (probCount < 5)
                {
                    // A strong bot gets a score between the first level's requirement and the full
                    // max-level total. Passing true makes UpdateLevelValues snap the body size
                    // instead of tweening it.
                    score = Random.Range(GameManager.Instance.levels[0].extraRequiredScore, GameManager.Instance.totalRequiredScoreForMaxLevel);
                    UpdateLevelValues(true);
                }
                else if (probCount < 20)
                {
                    // A medium bot's score is capped at the max-level total divided by 1.75.
                    score = Random.Range(GameManager.Instance.levels[0].extraRequiredScore, (int)(GameManager.Instance.totalRequiredScoreForMaxLevel / 1.75f));
                    UpdateLevelValues(true);
                }

                // Spawn points keep a 10-unit margin from every map edge.
                newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
                newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);

                if (GameManager.Instance.player.gameObject.activeSelf)
                {
                    // While the player is active, re-roll until the point is not within 15 units
                    // of the player on both axes and no crate lies within radius 2. The loop has
                    // no try limit.
                    while ((Mathf.Abs(GameManager.Instance.player.transform.position.x - newPosition.x) < 15 && Mathf.Abs(GameManager.Instance.player.transform.position.y - newPosition.y) < 15) || Physics2D.OverlapCircle(newPosition, 2f, GameManager.Instance.crateLayer) != null)
                    {
                        newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
                        newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);
                    }
                }
                else
                {
                    // With the player inactive, the distance check is replaced by a check for
                    // crates and pools within radius 2.
                    while (Physics2D.OverlapCircle(newPosition, 2f, GameManager.Instance.crateLayer) != null || Physics2D.OverlapCircle(newPosition, 2f, GameManager.Instance.poolLayer) != null)
                    {
                        newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
                        newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);
                    }
                }

                transform.position = newPosition;

                float randomDuration = 0f;

                // Player hunting grows with playerDieTime. Below 25 it is off. From 25 to 55, a
                // roll of 0–15 out of 0–99 (16%) turns it on for 20–50 s; from 55 on, a roll of
                // 0–30 (31%) turns it on for 50–80 s.
                if (GameManager.Instance.playerDieTime < 25f)
                {
                    playerTargeter = false;
                }
                else if (GameManager.Instance.playerDieTime >= 25f && GameManager.Instance.playerDieTime < 55f)
                {
                    if (Random.Range(0, 100) <= 15)
                    {
                        playerTargeter = true;
                        randomDuration = Random.Range(20f, 50f);
                    }
                    else
                    {
                        playerTargeter = false;
                    }
                }
                else
                {
                    if (Random.Range(0, 100) <= 30)
                    {
                        playerTargeter = true;
                        randomDuration = Random.Range(50f, 80f);
                    }
                    else
                    {
                        playerTargeter = false;
                    }
                }

                if (playerTargetingCoroutine != null) { StopCoroutine(playerTargetingCoroutine); }
                // The flag is cleared after randomDuration by StopTargetingPlayer.
                if (playerTargeter == true) { StartCoroutine(StopTargetingPlayer(randomDuration)); }


                // A random delay of 0–2 s before the 0.1 s nearest-human polling starts, so bots
                // spawned together do not all poll on the same frame.
                StartCoroutine(CoroutineStarter(Random.Range(0f, 2f)));
            }
            else
            {
                // Player skin from the save. With no saved name, the first default skin is used. A
                // saved default skin is looked up by the saved defaultSkinId index; any other
                // saved name is used as is. The skin object is then found by name in skinsList.
                if (SaveManager.Instance.state.equippedSkinName == null)
                {
                    defaultSkinIndex = 0;
                    equippedSkinName = GameManager.Instance.defaultSkinNameList[defaultSkinIndex];
                    equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == equippedSkinName);
                }
                else
                {
                    if (GameManager.Instance.defaultSkinNameList.Contains(SaveManager.Instance.state.equippedSkinName))
                    {
                        defaultSkinIndex = SaveManager.Instance.state.defaultSkinId;
                        equippedSkinName = GameManager.Instance.defaultSkinNameList[defaultSkinIndex];
                    }
                    else { equippedSkinName = SaveManager.Instance.state.equippedSkinName; }
                    equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == equippedSkinName);
                }

                if (playWithRandomSkin) { SetRandomSkin(); }

                newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
                newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);

                // Spawn search for the player. For the first 75 tries the closest human must be at
                // least 12 units away, after that at least 7, and after 150 tries any distance is
                // accepted. A crate or pool within radius 2 always sets canSpawn back to false and
                // re-rolls, so the loop only ends on a point clear of both.
                tryCount = 0;

                FindClosestHuman(newPosition);

                canSpawn = false;
                while (!canSpawn)
                {
                    tryCount++;

                    // Each re-roll refreshes dist through FindClosestHuman, so the checks that
                    // follow in the same pass see the new point.
                    if (dist < 12)
                    {
                        newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
                        newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);
                        FindClosestHuman(newPosition);
                    }
                    else
                    {
                        canSpawn = true;
                    }

                    if (tryCount > 75)
                    {
                        if (dist < 7)
                        {
                            newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
                            newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);
                            FindClosestHuman(newPosition);
                        }
                        else
                        {
                            canSpawn = true;
                        }
                    }

                    if (tryCount > 150)
                    {
                        canSpawn = true;
                    }

                    if (Physics2D.OverlapCircle(newPosition, 2f, GameManager.Instance.crateLayer) != null || Physics2D.OverlapCircle(newPosition, 2f, GameManager.Instance.poolLayer) != null)
                    {
                        canSpawn = false;
                        newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
                        newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);
                        FindClosestHuman(newPosition);
                    }
                }

                transform.position = newPosition;

                // Any other active human within 15 units of the chosen point is despawned, so the
                // player does not start next to an enemy.
                for (int i = 0; i < GameManager.Instance.humans.Count; i++)
                {
                    if (pController.gameObject != GameManager.Instance.humans[i].gameObject)
                    {
                        if (GameManager.Instance.humans[i].gameObject.activeSelf && Vector2.Distance(newPosition, GameManager.Instance.humans[i].transform.position) < 15)
                        {
                            PoolManager.Instance.Despawn(GameManager.Instance.humans[i].gameObject);
                        }
                    }
                }


                // The first tutorial is set up once: the closest bot becomes the tutorial partner.
                // If it is off-screen it is reset and given exactly healthSlotCountPerDamage slots
                // of health, which is what one bite with damageConstant 1 removes in TakeDamage.
                if (GameManager.Instance.isFirstTutorial)
                {
                    GameManager.Instance.isFirstTutorial = false;

                    Human tutorialHuman = AIManager.Instance.RequestClosestHuman(transform.position, humanName, true);

                    if (!tutorialHuman.headAnimationRenderer.isVisible)
                    {
                        tutorialHuman.ResetValues();
                        tutorialHuman.SetHealth(GameManager.Instance.healthSlotCountPerDamage * (GameManager.Instance.initialMaxHealth / GameManager.Instance.initialMaxHealthSlotCount));
                    }
                    tutorialHuman.isSetForTutorial = true;
                    tutorialHuman.brain.SetForTutorial();
                }


                // The camera is snapped to the new position plus a fixed offset, so it does not
                // glide across the map.
                pController.gameCamera.transform.position = transform.position + GameManager.Instance.cameraFirstPosition;

                immunityTimer = 0f;
            }

            // A revive keeps the skin and colours already applied.
            if (!isReviving)
            {
                if (pController != null && GameManager.Instance.trySkin != null && GameManager.Instance.isInTryMode)
                {
                    equippedSkin = GameManager.Instance.trySkin;
                    equippedSkinName = equippedSkin.skinName;
                }

                // SetSlotsToSetupPose after SetSkin makes the new skin's attachments show in place
                // of the old ones.
                headAnimation.Skeleton.SetSkin(equippedSkinName);
                headAnimation.Skeleton.SetSlotsToSetupPose();

                // Default skins take their colours from lists indexed by defaultSkinIndex; every
                // other skin carries its own colour and particle colour.
                if (GameManager.Instance.defaultSkinNameList.Contains(equippedSkinName))
                {
                    humanColor = GameManager.Instance.humanColorList[defaultSkinIndex];
                    maxLevelParticleColor = GameManager.Instance.maxLevelParticleColorList[defaultSkinIndex];
                }
                else
                {
                    humanColor = equippedSkin.skinColor;
                    maxLevelParticleColor = equippedSkin.maxLevelParticleColor;
                }

                // The trail is one solid colour whose alpha runs from 1 at the head to 0 at the
                // tail.
                trailGradient.SetKeys(new GradientColorKey[] { new GradientColorKey(humanColor, 0.0f), new GradientColorKey(humanColor, 1f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1f) });
                trail.colorGradient = trailGradient;

                maxLevelParticleMain.startColor = maxLevelParticleColor;

                // The player's colour is also applied to the scoreboard backgrounds and the level
                // bar.
                if (pController != null)
                {
                    GameManager.Instance.scoreboardPlayerBackground1.color = humanColor;
                    GameManager.Instance.scoreboardPlayerBackground2.color = humanColor;
                    GameManager.Instance.scoreboardPlayerBackground3.color = humanColor;
                    GameManager.Instance.scoreboardPlayerBackground4.color = humanColor;
                    pController.levelBarImage.color = humanColor;
                }
            }

            isTargetLocked = false;
        }

        isFirstEnablePassed = true;
    }

    void Start()
    {
        // Bots draw at order 1 and the player at 2; during a dash the order is raised by 2 so the
        // attacker draws over others.
        if (pController == null) { defaultOrderOfRenderer = 1; }
        else { defaultOrderOfRenderer = 2; }
        dashOrderOfRenderer = defaultOrderOfRenderer + 2;

    }

    void Update()
    {
        if (!isDead)
        {
            // The Human moves through the controller or the Brain and only mirrors their velocity
            // and facing here; attacks read lastDirection.
            if (pController != null)
            {
                velocity = pController.velocity;
                lastDirection = pController.lastDirection;
                if (immunityTimer < GameManager.Instance.immunityCooldown) { immunityTimer += Time.deltaTime; }
            }
            else
            {
                lastDirection = brain.lastDirection;
                velocity = brain.velocity;
            }


            // Off-screen creatures clear their animation tracks and disable the SkeletonAnimation.
            // The max-level particle is shown only on-screen and from level 7.
            if (headAnimationRenderer.isVisible)
            {
                if (currentLevel >= 7)
                {
                    maxLevelParticle.transform.parent.localPosition = Vector3.zero;
                    maxLevelParticle.transform.parent.gameObject.SetActive(true);
                }
                headAnimation.enabled = true;
                // The skeleton is put back to its setup pose every frame before the current
                // animation applies.
                headAnimation.Skeleton.SetToSetupPose();

                // Attack animations are never replaced here. Idle plays only when the rigidbody
                // velocity is exactly zero, and an animation is set only when track 0 is empty or
                // holds a different one, so a looping animation is not restarted every frame.
                if (!isAttacking)
                {
                    if (rgbd.velocity == Vector2.zero)
                    {
                        if (headAnimation.state.Tracks.Items[0] != null && headAnimation.state.Tracks.Items[0].Animation.Name != "idle") { headAnimation.state.SetAnimation(0, "idle", true); }
                        else if (headAnimation.state.Tracks.Items[0] == null) { headAnimation.state.SetAnimation(0, "idle", true); }
                    }
                    else
                    {
                        if (headAnimation.state.Tracks.Items[0] != null && headAnimation.state.Tracks.Items[0].Animation.Name != "walk") { headAnimation.state.SetAnimation(0, "walk", true); }
                        else if (headAnimation.state.Tracks.Items[0] == null) { headAnimation.state.SetAnimation(0, "walk", true); }
                    }
                }
            }
            else
            {
                maxLevelParticle.transform.parent.gameObject.SetActive(false);
                headAnimation.state.ClearTracks();
                headAnimation.enabled = false;
            }

            if (stamina < maxStamina)
            {
                // staminaRegeneration is in slots per second and is turned into units by
                // multiplying by one slot's size. Example: initialMaxStamina 100 over 5 slots is
                // 20 units per slot, so a rate of 1 adds 20 units a second.
                stamina += staminaRegeneration * (GameManager.Instance.initialMaxStamina / GameManager.Instance.initialMaxStaminaSlotCount) * Time.deltaTime;

                if (stamina > maxStamina)
                {
                    stamina = maxStamina;
                }

                tempStaminaSize = staminaBar.size;

                // Below the cost of one attack the front bar is drawn empty while the background
                // bar shows the real amount, so the front bar reappears only once a dash is
                // affordable.
                if (HaveStaminaToAttack())
                {
                    tempStaminaSize.x = stamina / maxStamina * GameManager.Instance.initialMaxStaminaSlotCount;
                    if (pController != null) { UIManager.Instance.gamePanel.StartDashButtonGlow(); }
                }
                else
                {
                    tempStaminaSize.x = 0f;
                }

                staminaBar.size = tempStaminaSize;
                tempStaminaSize = staminaBarBackground.size;
                tempStaminaSize.x = stamina / maxStamina * GameManager.Instance.initialMaxStaminaSlotCount;
                staminaBarBackground.size = tempStaminaSize;
            }
            else
            {
                tempStaminaSize = staminaBar.size;
                tempStaminaSize.x = stamina / maxStamina * GameManager.Instance.initialMaxStaminaSlotCount;

                staminaBar.size = tempStaminaSize;
                staminaBarBackground.size = tempStaminaSize;
            }

            // Slow-down and melee change only speedFactor; the real speed is rebuilt from it every
            // frame.
            currentMovementSpeed = normalMovementSpeed * speedFactor;
        }
    }

    void FixedUpdate()
    {
        // A dash moves the body itself by attackUnitVector units per second through MovePosition.
        // Touching a map border ends the attack, though the move in that step still runs.
        if (isAttacking)
        {
            if (isDashAttack)
            {
                if (IsHitBorder())
                {
                    StopAttack();
                }
                rgbd.MovePosition(rgbd.position + ((Time.fixedDeltaTime) * (Vector2)attackUnitVector));
            }
            if (Time.time >= attackFinishTime)
            {
                FinishAttack();
            }
        }
    }

    /// <summary>
    /// attackFinishTime is moved to now so it matches the early end, then the normal finish runs.
    /// </summary>
    public void StopAttack()
    {
        attackFinishTime = Time.time;
        FinishAttack();
    }

    /// <summary>
    /// Restores the attack trigger to its default offset and size and hides it. After a dash the
    /// body collider is switched back on, and its radius grows from 0 to the stored default over
    /// colliderResetDuration instead of snapping to full size.
    /// </summary>
    private void ResetCollidersAfterAttack()
    {
        attackTrigger.gameObject.SetActive(false);
        attackTrigger.offset = GameManager.Instance.defaultAttackTriggerOffset;
        attackTrigger.size = GameManager.Instance.defaultAttackTriggerSize;
        if (isDashAttack)
        {
            bodyCollider.enabled = true;
            if (bodyColliderResetTween != null) { bodyColliderResetTween.Kill(false); }
            bodyColliderResetTween = DOTween.To(r => bodyCollider.radius = r, 0f, defaultBodyColliderRadius, GameManager.colliderResetDuration).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// Adds one staminaUpdateInterval worth of regeneration, clamped to maxStamina. The bars are
    /// refreshed only when the front bar is visible and its width differs from the new value. It
    /// then waits on the shared staminaUpdateWFS before ending.
    /// </summary>
    IEnumerator StaminaUpdateCoroutine()
    {
        stamina += staminaRegeneration * (GameManager.Instance.initialMaxStamina / GameManager.Instance.initialMaxStaminaSlotCount) * GameManager.Instance.staminaUpdateInterval;
        if (stamina > maxStamina)
        {
            stamina = maxStamina;
        }

        if (staminaBar.size.x != stamina / maxStamina * GameManager.Instance.initialMaxStaminaSlotCount && staminaBar.isVisible)
        {
            if (HaveStaminaToAttack())
            {
                tempStaminaSize = staminaBar.size;
                tempStaminaSize.x = stamina / maxStamina * GameManager.Instance.initialMaxStaminaSlotCount;
                staminaBar.size = tempStaminaSize;
                if (pController != null) { UIManager.Instance.gamePanel.StartDashButtonGlow(); }
            }
            else
            {
                tempStaminaSize = staminaBar.size;
                tempStaminaSize.x = 0f;
                staminaBar.size = tempStaminaSize;

                tempStaminaSize = staminaBarBackground.size;
                tempStaminaSize.x = stamina / maxStamina * GameManager.Instance.initialMaxStaminaSlotCount;
                staminaBarBackground.size = tempStaminaSize;
            }
        }

        yield return GameManager.Instance.staminaUpdateWFS;
    }

    /// <summary>
    /// Clamps only at the top; health can go below zero, and TakeDamage handles that case. Example:
    /// maxHealth 100 with 4 initial slots and health 50 gives a bar 2 slots wide.
    /// </summary>
    public void SetHealth(float newHealth)
    {
        health = newHealth;
        if (health > maxHealth)
        {
            health = maxHealth;
        }
        tempHealthSize = healthBar.size;
        tempHealthSize.x = health / maxHealth * GameManager.Instance.initialMaxHealthSlotCount;
        healthBar.size = tempHealthSize;
    }

    /// <summary>
    /// levels[i].extraRequiredScore is what level i+1 needs on top of the one before it, so the
    /// threshold for leaving level i+1 is the sum of entries 0..i. Indices below currentLevel-1 are
    /// skipped, and one call can level up several times. The loop stops at the first threshold not
    /// yet met. Example: entries 100 and 200 with score 250 at level 1 give level 2, then a bar
    /// fill of (250 - 100) / 200 = 0.75.
    /// </summary>
    public void UpdateLevelValues(bool isRevive = false)
    {
        for (int i = 0; i < GameManager.Instance.levels.Count; i++)
        {
            if (i < currentLevel - 1)
            {
                continue;
            }
            else
            {
                tempLevelScore = 0;
                for (int j = 0; j <= i; j++)
                {
                    tempLevelScore += GameManager.Instance.levels[j].extraRequiredScore;
                }

                if (score >= tempLevelScore)
                {
                    LevelUp(isRevive);
                }
                else
                {
                    thisLevelScore = tempLevelScore - GameManager.Instance.levels[i].extraRequiredScore;
                    if (pController != null)
                    {
                        if (i == 0)
                        {
                            pController.levelBarImage.fillAmount = (float)score / GameManager.Instance.levels[0].extraRequiredScore;
                        }
                        else
                        {
                            pController.levelBarImage.fillAmount = ((float)score - thisLevelScore) / GameManager.Instance.levels[i].extraRequiredScore;
                        }
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Entry currentLevel-2 after the increment is the level just reached. Its bodySize sets the
    /// new body size and attack damage.
    /// </summary>
    public void LevelUp(bool isRevive = false)
    {
        currentLevel++;

        attackDamage = GameManager.Instance.levels[currentLevel - 2].bodySize;
        // The attack duration is interpolated by body size between initialAttackDuration (at
        // minBodySize) and maxAttackDuration (at maxBodySize). Example: body sizes 1 to 3 with
        // bodySize 2 give the midpoint.
        attackDuration = GameManager.Instance.initialAttackDuration + (GameManager.Instance.maxAttackDuration - GameManager.Instance.initialAttackDuration) * (GameManager.Instance.levels[currentLevel - 2].bodySize - GameManager.Instance.minBodySize) / (GameManager.Instance.maxBodySize - GameManager.Instance.minBodySize);

        // Each level adds three quarters of a health slot to both max and current health, and a
        // quarter stamina slot to both stamina values; only health is clamped here, by SetHealth.
        maxHealth += (GameManager.Instance.initialMaxHealth / GameManager.Instance.initialMaxHealthSlotCount) * 0.75f;
        health += (GameManager.Instance.initialMaxHealth / GameManager.Instance.initialMaxHealthSlotCount) * 0.75f;
        SetHealth(health);

        maxStamina += (GameManager.Instance.initialMaxStamina / GameManager.Instance.initialMaxStaminaSlotCount) * 0.25f;
        stamina += (GameManager.Instance.initialMaxStamina / GameManager.Instance.initialMaxStaminaSlotCount) * 0.25f;

        currentDeathPotionCount = GameManager.Instance.levels[currentLevel - 2].deathPotionCount;

        if (currentLevel >= 7)
        {
            maxLevelParticle.transform.parent.gameObject.SetActive(true);
        }

        if (pController != null)
        {
            // With every level entry passed, the bar is shown full as the max level.
            if (currentLevel >= GameManager.Instance.levels.Count + 1)
            {
                pController.levelBarImage.fillAmount = 1f;
                pController.levelBarText.text = "LEVEL MAX";
            }
            else
            {
                pController.levelBarText.text = "Level " + currentLevel.ToString("0");
            }
            GameManager.Instance.playerCurrentLevel = currentLevel;
        }

        // A revive or spawn snaps the body to its new size. A normal level-up tweens bodySize over
        // 1 s, rescaling each step while alive, and applies speed, zoom and particle sizes only
        // when the tween completes.
        if (isRevive)
        {
            bodySize = GameManager.Instance.levels[currentLevel - 2].bodySize;
            UpdateBody();
            AfterBodyUpdate();
        }
        else
        {
            if (pController != null && !isRevive)
            {
                UIManager.Instance.gamePanel.PlayLevelUpAnimations();
            }

            float realBodySize = GameManager.Instance.levels[currentLevel - 2].bodySize;

            DOTween.To(() => bodySize, tempBodySize => bodySize = tempBodySize, realBodySize, 1f).SetEase(GameManager.Instance.levelUpScaleEase).OnUpdate(() =>
            {
                if (!isDead) UpdateBody();
            }).OnComplete(() => AfterBodyUpdate());
        }
    }

    /// <summary>
    /// The camera zoom runs linearly from initialZoomFactor at minBodySize to minZoomValue at
    /// maxBodySize. Movement speed runs the other way, from maxHumanMovementSpeed at the smallest
    /// body to minHumanMovementSpeed at the largest.
    /// </summary>
    void AfterBodyUpdate()
    {
        if (pController != null)
        {
            float newOrthoSize = pController.initialZoomFactor + (pController.minZoomValue - pController.initialZoomFactor) / (GameManager.Instance.maxBodySize - GameManager.Instance.minBodySize) * (bodySize - GameManager.Instance.minBodySize);
            pController.gameCamera.DOOrthoSize(newOrthoSize, 0.5f);
        }

        normalMovementSpeed = GameManager.Instance.minHumanMovementSpeed + ((GameManager.Instance.maxHumanMovementSpeed - GameManager.Instance.minHumanMovementSpeed) * ((GameManager.Instance.maxBodySize - bodySize) / (GameManager.Instance.maxBodySize - GameManager.Instance.minBodySize)));
        // The damage particles scale with bodySize / maxBodySize. At the max size the start size
        // ranges from 0.2 to about 0.5 and the shape radius is 2.0.
        takeDamageMainMinMaxCurve = new ParticleSystem.MinMaxCurve(0.1f + 0.1f * (bodySize / GameManager.Instance.maxBodySize), 0.1f + 0.1f * (bodySize / GameManager.Instance.maxBodySize) + 0.2f + 0.09999999f * (bodySize / GameManager.Instance.maxBodySize));
        takeDamageShapeRadius = 0.73f + 1.27f * (bodySize / GameManager.Instance.maxBodySize);
    }

    /// <summary>
    /// Scans every entry of GameManager.humans with no activity check and leaves the smallest
    /// distance in dist. On an empty list dist keeps its old value.
    /// </summary>
    void FindClosestHuman(Vector2 tempPosition)
    {
        if (GameManager.Instance.humans.Count > 0)
        {
            dist = Vector2.Distance(GameManager.Instance.humans[0].transform.position, tempPosition);

            for (int i = 1; i < GameManager.Instance.humans.Count; i++)
            {
                if (Vector2.Distance(GameManager.Instance.humans[i].transform.position, tempPosition) < dist)
                {
                    dist = Vector2.Distance(GameManager.Instance.humans[i].transform.position, tempPosition);
                    closestHumanToSpawn = GameManager.Instance.humans[i].transform;
                }
            }

            if (closestHumanToSpawn == null)
            {
                closestHumanToSpawn = GameManager.Instance.humans[0].transform;
            }
        }
    }

    IEnumerator StopTargetingPlayer(float randomDuration)
    {
        yield return new WaitForSeconds(randomDuration);
        playerTargeter = false;
    }

    IEnumerator CoroutineStarter(float time)
    {
        yield return new WaitForSeconds(time);
        StartCoroutine(GetNearestHuman());
    }

    /// <summary>
    /// Re-evaluates the target every 0.1 s. The distance threshold is drawn again in each check, so
    /// a human near the boundary can fall in and out of range.
    /// </summary>
    IEnumerator GetNearestHuman()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (pController == null)
            {
                // Bots in the Tutorial state keep whatever target they have.
                if (brain.state != Brain.AIState.Tutorial)
                {
                    if (PlayerController.Instance != null && PlayerController.Instance.gameObject.activeSelf && !PlayerController.Instance.playerHuman.isDead)
                    {
                        // An active, living player is targeted when this bot is a player hunter or
                        // is within the random range; the rest of the pass is skipped.
                        if (playerTargeter || Vector2.Distance(PlayerController.Instance.transform.position, transform.position) < Random.Range(GameManager.Instance.minTargetingDistance, GameManager.Instance.maxTargetingDistance))
                        {
                            nearestHuman = PlayerController.Instance.playerHuman;
                            brain.state = Brain.AIState.Targetting;
                            continue;
                        }
                    }

                    nearestHuman = AIManager.Instance.RequestClosestHuman(transform.position, name, true);
                    if (nearestHuman != null)
                    {
                        if (nearestHuman.gameObject.activeSelf)
                        {
                            if (Vector2.Distance(nearestHuman.transform.position, transform.position) < Random.Range(GameManager.Instance.minTargetingDistance, GameManager.Instance.maxTargetingDistance))
                            {
                                brain.state = Brain.AIState.Targetting;
                            }
                            else
                            {
                                // When the target is out of range, inactive or missing, the bot
                                // falls back to Idle, except that Farming is left as it is.
                                if (brain.state != Brain.AIState.Farming) brain.state = Brain.AIState.Idle;
                            }
                        }
                        else
                        {
                            if (brain.state != Brain.AIState.Farming) brain.state = Brain.AIState.Idle;
                        }

                    }
                    else
                    {
                        if (brain.state != Brain.AIState.Farming) brain.state = Brain.AIState.Idle;
                    }
                }
            }
            else
            {
                // For the player, the closest human is only tracked; no state is changed.
                nearestHuman = AIManager.Instance.RequestClosestHuman(transform.position, name, true);
            }
        }
    }

    public void SetName(string newName)
    {
        gameObject.name = newName;
        humanName = newName;
        playerName.text = newName;
    }

    /// <summary>
    /// The chosen name is removed from the shared pool so later bots cannot draw it again.
    /// </summary>
    void SetRandomName()
    {
        SetName(GameManager.Instance.pNames[Random.Range(0, GameManager.Instance.pNames.Count)]);
        GameManager.Instance.pNames.Remove(humanName);
    }

    /// <summary>
    /// The int roll is 0–127. 0–20 picks a default skin, and 21–30 also reaches the final else and
    /// picks one, so 31 of 128 rolls give a default skin. The other bands each map to one named
    /// skin. Example: 75 falls in 71–78.
    /// </summary>
    void SetRandomSkin()
    {
        skinId = Random.Range(0, 128);

        if (skinId <= 20)
        {
            defaultSkinIndex = Random.Range(0, GameManager.Instance.defaultSkinNameList.Count);
            equippedSkinName = GameManager.Instance.defaultSkinNameList[defaultSkinIndex];
        }
        else if (skinId > 30 && skinId <= 40) { equippedSkinName = "medic"; }
        else if (skinId > 40 && skinId <= 50) { equippedSkinName = "mexican"; }
        else if (skinId > 50 && skinId <= 60) { equippedSkinName = "Xmas_deer"; }
        else if (skinId > 60 && skinId <= 70) { equippedSkinName = "asian_fighter"; }
        else if (skinId > 70 && skinId <= 78) { equippedSkinName = "monsieur"; }
        else if (skinId > 78 && skinId <= 83) { equippedSkinName = "fish"; }
        else if (skinId > 83 && skinId <= 88) { equippedSkinName = "birdman"; }
        else if (skinId > 88 && skinId <= 98) { equippedSkinName = "snow"; }
        else if (skinId > 98 && skinId <= 106) { equippedSkinName = "bomber_tomato"; }
        else if (skinId > 106 && skinId <= 112) { equippedSkinName = "viking"; }
        else if (skinId > 112 && skinId <= 118) { equippedSkinName = "L_man"; }
        else if (skinId > 118 && skinId <= 123) { equippedSkinName = "M_boy"; }
        else if (skinId > 123 && skinId <= 127) { equippedSkinName = "pirate"; }
        else
        {
            defaultSkinIndex = Random.Range(0, GameManager.Instance.defaultSkinNameList.Count);
            equippedSkinName = GameManager.Instance.defaultSkinNameList[defaultSkinIndex];
        }

        equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == equippedSkinName);
    }

    /// <summary>
    /// Restores a fresh level-1 state for spawning. It kills stored tweens and stops stored
    /// coroutines so callbacks from a previous life cannot change the new one, then restarts the
    /// stamina coroutine.
    /// </summary>
    void ResetValues()
    {
        isSetForTutorial = false;

        score = 0; comboAttackCount = 0;

        isDead = false;
        selfTarget.isDestroyed = false;
        isAttacking = false; canAttack = true; canTakeDamage = true; isTargetLocked = false;
        rgbd.isKinematic = false;
        currentLevel = 1;
        if (headAnimation.state != null) { headAnimation.state.ClearTracks(); }
        if (headAnimation.Skeleton != null)
        {
            headAnimation.Skeleton.SetToSetupPose();
            headAnimation.Skeleton.SetColor(Color.white);
        }
        headAnimation.timeScale = 1f;

        headAnimationRenderer.sortingOrder = defaultOrderOfRenderer;

        attackDuration = GameManager.Instance.initialAttackDuration;

        playerName.color = GameManager.Instance.nameColor;

        normalMovementSpeed = GameManager.Instance.maxHumanMovementSpeed;
        currentMovementSpeed = normalMovementSpeed;
        speedFactor = 1f;
        body.localScale = Vector3.one;
        bodySize = GameManager.Instance.minBodySize;

        barsContainer.gameObject.SetActive(true);

        bodyCollider.gameObject.SetActive(true);
        bodyCollider.enabled = true;
        bodyCollider.isTrigger = false;
        if (bodyColliderResetTween != null) { bodyColliderResetTween.Kill(false); }
        bodyCollider.radius = defaultBodyColliderRadius;

        attackTrigger.gameObject.SetActive(false);
        attackTrigger.offset = GameManager.Instance.defaultAttackTriggerOffset;
        attackTrigger.size = GameManager.Instance.defaultAttackTriggerSize;
        rgbd.simulated = true;
        rgbd.isKinematic = false;

        maxHealth = GameManager.Instance.initialMaxHealth;
        attackDamage = 1f;

        // Bots get twice the player's skillIncrease.
        if (pController == null) //Bot
        {
            health = maxHealth;
            skillIncrease = GameManager.Instance.skillIncreaseFactor * 2f;
        }
        else
        {
            health = maxHealth;
            skillIncrease = GameManager.Instance.skillIncreaseFactor;

            pController.gameCamera.orthographicSize = GameManager.Instance.defaultCameraOrthoSize;
            if (indicatorTextSequence != null) { indicatorTextSequence.Kill(false); }
            indicatorText.color = new Color(indicatorText.color.r, indicatorText.color.g, indicatorText.color.b, 0f);
            if (comboCoroutine != null) { StopCoroutine(comboCoroutine); }
        }
        SetHealth(health);

        maxStamina = GameManager.Instance.initialMaxStamina;
        stamina = maxStamina;

        // UpdateBody must come after bodySize is set to minBodySize, and UpdateLevelValues after
        // score and currentLevel are reset, so the body and the level bar match level 1.
        UpdateBody();
        UpdateLevelValues();

        currentDeathPotionCount = (int)GameManager.Instance.initialDeathPotionCount;

        trail.gameObject.SetActive(false);
        trail.time = trailTime;

        currentTarget = null;

        skillValue = GameManager.Instance.skillInitialValue;
        usingSkill = false;

        staminaRegeneration = GameManager.Instance.staminaSlotRegenerationPerSecond;

        drunkHealthPotionInCurrentAttack = false;
        drunkHealthPotionIdList.Clear();

        // The same particle size formula as AfterBodyUpdate, taken at minBodySize.
        takeDamageMainMinMaxCurve = new ParticleSystem.MinMaxCurve(0.1f + 0.1f * (GameManager.Instance.minBodySize / GameManager.Instance.maxBodySize), 0.1f + 0.1f * (GameManager.Instance.minBodySize / GameManager.Instance.maxBodySize) + 0.2f + 0.09999999f * (GameManager.Instance.minBodySize / GameManager.Instance.maxBodySize));
        takeDamageShapeRadius = 0.73f + 1.27f * (GameManager.Instance.minBodySize / GameManager.Instance.maxBodySize);

        maxLevelParticle.transform.parent.gameObject.SetActive(false);

        hasShield = true;

        isStartingAttack = false;

        body.localEulerAngles = Vector3.zero;

        inPotionCooldown = false;
        healthPotionCount = GameManager.Instance.maxHealthPotionCount;
        staminaPotionCount = GameManager.Instance.maxStaminaPotionCount;
        maxPotionIndicatorShown = false;

        isRotationLerpEnabled = true;

        if (afterAttackSpeedFactorTween != null) { afterAttackSpeedFactorTween.Kill(false); }
        if (skillCooldownTween != null) { skillCooldownTween.Kill(false); }
        if (skillInUseTween != null) { skillInUseTween.Kill(false); }
        if (knockbackTween != null) { knockbackTween.Kill(false); }
        if (trailTimeTween != null) { trailTimeTween.Kill(false); }
        if (maxLevelParticleTween != null) { maxLevelParticleTween.Kill(false); }
        // The max-level particle is put back to its starting height in case a killed tween had
        // moved it.
        maxLevelParticle.transform.localPosition = new Vector3(maxLevelParticle.transform.localPosition.x, 0.1f, maxLevelParticle.transform.localPosition.z);

        if (dashSpeedSequence != null) { dashSpeedSequence.Kill(false); }
        if (damageColorChangeSequence != null) { damageColorChangeSequence.Kill(false); }
        if (healthGlowSequence != null) { healthGlowSequence.Kill(false); }
        if (staminaGlowSequence != null) { staminaGlowSequence.Kill(false); }
        healthGlow.color = GameManager.Instance.whiteTransparent;
        staminaGlow.color = GameManager.Instance.whiteTransparent;

        if (potionCooldownsSequence != null) { potionCooldownsSequence.Kill(false); }
        if (potionCooldownsCoroutine != null) { StopCoroutine(potionCooldownsCoroutine); }
        if (openMouthCoroutine != null) { StopCoroutine(openMouthCoroutine); }
        if (closeMouthCoroutine != null) { StopCoroutine(closeMouthCoroutine); }
        if (dashFinishCoroutine != null) { StopCoroutine(dashFinishCoroutine); }
        if (meleeCompleteCoroutine != null) { StopCoroutine(meleeCompleteCoroutine); }
        if (slowDownCoroutine != null) { StopCoroutine(slowDownCoroutine); }
        if (dashAttackCooldownCoroutine != null) { StopCoroutine(dashAttackCooldownCoroutine); }
        if (targetLockCoroutine != null) { StopCoroutine(targetLockCoroutine); }
        if (skillCoroutine != null) { StopCoroutine(skillCoroutine); }
        if (staminaUpdateCoroutine != null) { StopCoroutine(staminaUpdateCoroutine); }

        staminaUpdateCoroutine = StartCoroutine(StaminaUpdateCoroutine());


        if (pController != null)
        {
            f2dc.damping = 0f;
        }
    }

    IEnumerator DashAttackCooldownCoroutine()
    {
        yield return GameManager.Instance.attackCooldownWFS;
        canAttack = true;
    }
    /// <summary>
    /// Runs only once per attack: isAttacking is cleared early, so repeat calls from FixedUpdate or
    /// StopAttack do nothing.
    /// </summary>
    public void FinishAttack()
    {
        if (!isDead && isAttacking)
        {
            if (openMouthCoroutine != null) { StopCoroutine(openMouthCoroutine); }
            if (closeMouthCoroutine != null) { StopCoroutine(closeMouthCoroutine); }
            if (dashFinishCoroutine != null) { StopCoroutine(dashFinishCoroutine); }

            isAttacking = false;
            // The colliders are reset only if the attack left them changed, which avoids
            // restarting the radius tween when DashFinishCoroutine has already done it.
            if (bodyCollider.enabled == false || attackTrigger.gameObject.activeSelf == true)
            {
                ResetCollidersAfterAttack();
            }

            headAnimationRenderer.sortingOrder = defaultOrderOfRenderer;
            headAnimation.timeScale = 1f;

            // Clearing the list lets the same potion ids count again after this attack.
            drunkHealthPotionIdList.Clear();

            // The dash cooldown gives canAttack back after attackCooldownDuration, at once when
            // that is zero.
            if (isDashAttack && GameManager.Instance.attackCooldownDuration >= 0f)
            {
                if (dashAttackCooldownCoroutine != null) { StopCoroutine(dashAttackCooldownCoroutine); }
                dashAttackCooldownCoroutine = StartCoroutine(DashAttackCooldownCoroutine());
                if (trailTimeTween != null) { trailTimeTween.Kill(false); }
                // After a dash, the trail shrinks to zero over 0.5 s and is then hidden.
                trailTimeTween = trail.DOTime(0f, 0.5f).OnComplete(() => { trail.gameObject.SetActive(false); });
            }

            if (isDashAttack)
            {
                if (afterAttackSpeedFactorTween != null) { afterAttackSpeedFactorTween.Kill(false); }
            }
            else
            {
                // Melee speed is restored only if the melee factor is still in place, so a
                // slow-down applied during the swing is kept.
                if (speedFactor == GameManager.Instance.meleeSpeedFactor) { speedFactor = 1f; }
            }
        }
    }

    /// <summary>
    /// Requires staminaSlotCountPerAttack slots in units. Example: 1 slot per attack with 20 units
    /// per slot needs stamina of at least 20.
    /// </summary>
    public bool HaveStaminaToAttack()
    {
        return stamina >= GameManager.Instance.staminaSlotCountPerAttack * (GameManager.Instance.initialMaxStamina / GameManager.Instance.initialMaxStaminaSlotCount);
    }

    void StartDashAttack()
    {
        canAttack = false;
        isDashAttack = true;

        // The tutorial partner does not pay stamina while off-screen.
        if (!isSetForTutorial || headAnimationRenderer.isVisible)
        {
            stamina -= GameManager.Instance.staminaSlotCountPerAttack * (GameManager.Instance.initialMaxStamina / GameManager.Instance.initialMaxStaminaSlotCount);
        }


        // The player's dash button stops glowing once the next dash is no longer affordable.
        if (pController != null && HaveStaminaToAttack() == false) { UIManager.Instance.gamePanel.StopDashButtonGlow(); }

        headAnimationRenderer.sortingOrder = dashOrderOfRenderer;
        headAnimation.state.SetAnimation(0, "attack", false);

        if (afterAttackSpeedFactorTween != null) { afterAttackSpeedFactorTween.Kill(false); }

        attackTrigger.offset = GameManager.Instance.defaultAttackTriggerOffset;
        attackTrigger.size = GameManager.Instance.defaultAttackTriggerSize;

        attackTrigger.gameObject.SetActive(true);

        if (GameManager.Instance.attackTrailToggle.isOn)
        {
            if (trailTimeTween != null) { trailTimeTween.Kill(false); }
            trail.Clear();
            trail.time = trailTime;
            trail.gameObject.SetActive(true);
        }

        if (pController != null)
        {
            // Camera damping jumps to playerCameraDamping and eases back to 0 over attackDuration,
            // so the camera lags behind the dash.
            f2dc.damping = GameManager.Instance.playerCameraDamping;

            DOTween.To(() => f2dc.damping, newDamping => f2dc.damping = newDamping, 0f, attackDuration);
        }



        if (currentTarget != null)
        {
            // A targeted dash aims at a point attackPositionOffset beyond the target and sets a
            // speed that covers that distance in attackDuration. Example: 6 units over 0.3 s gives
            // 20 units per second.
            attackDirection = (currentTarget.transform.position - transform.position).normalized;

            if (GameManager.Instance.attackDirectionAngleOffset != 0)
            {
                attackDirection = Quaternion.AngleAxis(GameManager.Instance.attackDirectionAngleOffset, Vector3.forward) * attackDirection;
            }

            if (pController == null) { brain.Turn(attackDirection); }
            else { pController.Turn(attackDirection); }

            attackPosition = (Vector2)currentTarget.transform.position + attackDirection * (GameManager.Instance.attackPositionOffset);
            attackDistance = (attackPosition - transform.position).magnitude;
            attackUnitVector = attackDistance * attackDirection / attackDuration;
        }
        else
        {
            attackDirection = lastDirection;
            // A targetless dash goes along the facing direction. It starts at
            // targetlessAttackDistance × 1.5 / (2 × attackDuration) units per second and is
            // tweened with InExpo down to normal movement speed over the same 2 × attackDuration.
            // Example: distance 4 and duration 0.25 start at 12 units per second.
            attackUnitVector = GameManager.Instance.targetlessAttackDistance * 1.5f * attackDirection / (attackDuration * 2f);

            if (dashSpeedSequence != null) { dashSpeedSequence.Kill(false); }
            dashSpeedSequence = DOTween.Sequence()
            .Append(DOTween.To(() => attackUnitVector, v => attackUnitVector = v, attackUnitVector.normalized * normalMovementSpeed, attackDuration * 2f).SetEase(Ease.InExpo));
        }

        // A dash lasts twice attackDuration, whether or not it has a target.
        attackFinishTime = Time.time + attackDuration * 2;

        // The body collider is off with zero radius during the dash, so the dasher passes through
        // bodies while the attack trigger handles hits.
        bodyCollider.enabled = false;
        bodyCollider.radius = 0f;

        collidersInAttack.Clear();

        isAttacking = true;
        if (dashFinishCoroutine != null) { StopCoroutine(dashFinishCoroutine); }
        dashFinishCoroutine = StartCoroutine(DashFinishCoroutine());
    }

    /// <summary>
    /// Player only. The text fades in over a quarter of totalDuration, holds for half and fades out
    /// over the last quarter; with 1 s that is 0.25 / 0.5 / 0.25. With the water icon, the text is
    /// moved 0.4 to the right to make room for it.
    /// </summary>
    void ShowIndicatorText(string textToShow, float totalDuration = 1f, bool showWaterIcon = false)
    {

        if (pController != null)
        {
            if (indicatorTextSequence != null) { indicatorTextSequence.Kill(false); }
            indicatorText.color = new Color(indicatorText.color.r, indicatorText.color.g, indicatorText.color.b, 0f);

            indicatorText.text = textToShow;
            indicatorTextSequence = DOTween.Sequence()
                .Append(DOTween.Sequence()
                .Append(DOTween.ToAlpha(() => indicatorText.color, newColor => indicatorText.color = newColor, 1f, (totalDuration / 4f))).AppendInterval(totalDuration / 2f)
                .Append(DOTween.ToAlpha(() => indicatorText.color, newColor => indicatorText.color = newColor, 0f, (totalDuration / 4f))));

            if (showWaterIcon)
            {
                indicatorText.transform.localPosition = new Vector3(0.4f, indicatorText.transform.localPosition.y, indicatorText.transform.localPosition.z);
                if (waterIconSequence != null) { waterIconSequence.Kill(false); }

                Color c = waterIcon.color;
                c.a = 0f;
                waterIcon.color = c;

                waterIcon.gameObject.SetActive(true);
                waterIconSequence = DOTween.Sequence()
                .Append(DOTween.Sequence()
                .Append(waterIcon.DOFade(1f, (totalDuration / 4f))).AppendInterval(totalDuration / 2f)
                .Append(waterIcon.DOFade(0f, (totalDuration / 4f)))).OnComplete(() => { waterIcon.gameObject.SetActive(false); });

            }
            else
            {
                indicatorText.transform.localPosition = new Vector3(0f, indicatorText.transform.localPosition.y, indicatorText.transform.localPosition.z);
                waterIcon.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Both branches only differ in isTargetlessAttack. Without enough stamina the player sees the
    /// out-of-stamina text; a failed attempt costs nothing.
    /// </summary>
    public void DashAttack()
    {
        if (!isDead)
        {
            if (currentTarget == null)
            {
                if (canAttack)
                {
                    if (HaveStaminaToAttack())
                    {
                        isTargetlessAttack = true;
                        StartDashAttack();
                    }
                    else
                    {
                        ShowIndicatorText(GameManager.Instance.outOfStaminaStr, 1f, true);
                    }
                }
            }
            else
            {
                if (canAttack)
                {
                    if (HaveStaminaToAttack())
                    {
                        isTargetlessAttack = false;
                        StartDashAttack();
                    }
                    else
                    {
                        ShowIndicatorText(GameManager.Instance.outOfStaminaStr, 1f, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Delays are divided by the animation timeScale so they follow a sped-up or slowed melee
    /// animation. The trigger is live only between the open and close delays; at timeScale 2 that
    /// is from 0.075 s to about 0.117 s.
    /// </summary>
    IEnumerator OpenMouthCoroutine()
    {
        yield return new WaitForSeconds(0.15f / headAnimation.timeScale);
        if (isAttacking && !isDashAttack)
        {
            attackTrigger.gameObject.SetActive(true);
        }
    }
    IEnumerator CloseMouthCoroutine()
    {
        yield return new WaitForSeconds(0.23333335f / headAnimation.timeScale);
        if (isAttacking && !isDashAttack)
        {
            attackTrigger.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Melee can be used again 0.3 s after it starts, scaled by timeScale in the same way.
    /// </summary>
    IEnumerator MeleeCompleteCoroutine()
    {
        yield return new WaitForSeconds(0.3f / headAnimation.timeScale);
        canAttack = true;
    }

    /// <summary>
    /// Restores the colliders partway into the dash, before FixedUpdate finishes the attack.
    /// </summary>
    IEnumerator DashFinishCoroutine()
    {
        yield return new WaitForSeconds(0.23354547f / headAnimation.timeScale);
        if (isAttacking && isDashAttack)
        {
            ResetCollidersAfterAttack();
        }
    }

    /// <summary>
    /// A melee lasts attackDuration, not twice it as a dash does, and uses its own trigger offset
    /// and size. It costs no stamina.
    /// </summary>
    public void MeleeAttack()
    {
        if (!isDead && canAttack)
        {
            canAttack = false;

            isAttacking = true;
            isDashAttack = false;
            isTargetlessAttack = true;

            attackFinishTime = Time.time + attackDuration;

            collidersInAttack.Clear();

            attackDirection = lastDirection;

            attackTrigger.offset = GameManager.Instance.meleeAttackTriggerOffset;
            attackTrigger.size = GameManager.Instance.meleeAttackTriggerSize;

            if (afterAttackSpeedFactorTween != null) { afterAttackSpeedFactorTween.Kill(false); }
            speedFactor = GameManager.Instance.meleeSpeedFactor;

            // A longer attackDuration at higher levels plays the bite slower. Example: initial 0.3
            // and current 0.45 give timeScale 0.667.
            headAnimation.timeScale = GameManager.Instance.initialAttackDuration / attackDuration;
            headAnimation.state.SetAnimation(0, "attack2", false);

            if (openMouthCoroutine != null) { StopCoroutine(openMouthCoroutine); }
            openMouthCoroutine = StartCoroutine(OpenMouthCoroutine());
            if (closeMouthCoroutine != null) { StopCoroutine(closeMouthCoroutine); }
            closeMouthCoroutine = StartCoroutine(CloseMouthCoroutine());
            if (meleeCompleteCoroutine != null) { StopCoroutine(meleeCompleteCoroutine); }
            meleeCompleteCoroutine = StartCoroutine(MeleeCompleteCoroutine());
        }
    }

    /// <summary>
    /// Sums the first currentLevel entries, which is the threshold for the next level. It returns
    /// false once every level has been passed.
    /// </summary>
    bool WillLevelUp()
    {
        if (currentLevel >= GameManager.Instance.levels.Count + 1)
        {
            return false;
        }

        tempLevelScore = 0;
        for (int i = 0; i < currentLevel; i++)
        {
            tempLevelScore += GameManager.Instance.levels[i].extraRequiredScore;
        }

        if (score >= tempLevelScore)
        {
            return true;
        }
        return false;
    }

    public int GainScore(int attackCount, int killCount, bool canShowGainedScore, float scoreFactor, bool isFromCrate = false, bool isKilledKing = false)
    {
        // The gained score is truncated to an int. Example: factor 0.25 with a unit score of 40
        // gives 10.
        tempGainedScore = (int)(scoreFactor * GameManager.Instance.unitGainedScore);

        // Gain Score
        score += tempGainedScore;
        // Must be checked before UpdateLevelValues, which would already have raised currentLevel.
        bool isLevellingUp = WillLevelUp();
        UpdateLevelValues();

        comboAttackCount += attackCount;

        // Combo Text && PController NumberOfCompo
        if (comboAttackCount >= 2 && attackCount > 0 && pController != null)
        {
            UIManager.Instance.gamePanel.comboCountText.text = "Combo x" + comboAttackCount;
            UIManager.Instance.gamePanel.PlayComboAnimations();
            if (comboAttackCount > pController.comboAttackCount)
            {
                pController.comboAttackCount = comboAttackCount;
                GameManager.Instance.playerMaxCombo = comboAttackCount;
                GameManager.Instance.playerboardComboText.text = comboAttackCount.ToString();
            }
            GameManager.Instance.comboTimer = GameManager.Instance.comboDuration;
        }

        // Combo Time
        if (attackCount > 0 && pController != null)
        {
            if (comboCoroutine != null) { StopCoroutine(comboCoroutine); }
            comboCoroutine = StartCoroutine(ComboCoroutine());
        }

        // Score Animation
        if (canShowGainedScore && pController != null)
        {
            if (isFromCrate)
            {
                UIManager.Instance.gamePanel.CrateBonusScoreAnim(tempGainedScore);
            }
            else if (!isLevellingUp)
            {
                bool hasAttackText = false;
                if (attackCount > 0) { hasAttackText = true; }
                UIManager.Instance.gamePanel.IndicatorsAnimStarter(killCount, tempGainedScore, isKilledKing, hasAttackText);
            }
        }

        // Player Statistics Total Kill Count Begin
        if (pController != null)
        {
            GameManager.Instance.playerKillCount += killCount;
            SaveManager.Instance.AddTotalKillCount(killCount);

            GameManager.Instance.playerScore = score;
        }

        return tempGainedScore;
    }

    IEnumerator ComboCoroutine()
    {
        yield return GameManager.Instance.comboWFS;
        comboAttackCount = 0;
    }

    /// <summary>
    /// Scales the body uniformly and raises the container by (bodySize - 1) / 1.8. Example:
    /// bodySize 2.8 lifts it by 1 unit, and size 1 leaves it at 0.
    /// </summary>
    public void UpdateBody()
    {
        tempScale = body.localScale;
        tempScale.x = tempScale.y = tempScale.z = bodySize;
        body.localScale = tempScale;

        if (pController != null)
        {
            GameManager.Instance.playerBodySize = bodySize;
        }

        tempPosition = container.localPosition;
        tempPosition.y = (bodySize - 1) / 1.8f;
        container.localPosition = tempPosition;
    }

    public bool TakeDamage(Human attackerHuman, float damageConstant, Vector2 damageDirection)
    {
        // The tutorial partner takes no damage from bots while off-screen.
        if (isSetForTutorial)
        {
            if (!headAnimationRenderer.isVisible)
            {
                if (attackerHuman != GameManager.Instance.player)
                {
                    return false;
                }
            }
        }


        // Each bite removes healthSlotCountPerDamage slots times damageConstant.
        health -= GameManager.Instance.healthSlotCountPerDamage * (GameManager.Instance.initialMaxHealth / GameManager.Instance.initialMaxHealthSlotCount) * damageConstant;
        SetHealth(health);


        if (headAnimationRenderer.isVisible)
        {
            takeDamageParticleSystem = PoolManager.Instance.Spawn("TakeDamageParticle", transform.position, Quaternion.identity).GetComponent<ParticleSystem>();
            takeDamageParticleMain = takeDamageParticleSystem.main;
            takeDamageParticleShape = takeDamageParticleSystem.shape;

            takeDamageParticleMain.startColor = humanColor;
            takeDamageParticleMain.startSize = takeDamageMainMinMaxCurve;
            takeDamageParticleShape.radius = takeDamageShapeRadius;
        }


        if (attackerHuman == GameManager.Instance.player) GameManager.Instance.playerHumanBiteCount++;

        // On death, potions burst along the hit direction before Die runs, and true tells the
        // attacker this hit was a kill.
        if (health <= 0f)
        {
            health = 0f;
            DivideIntoPotions(damageDirection);
            Die(attackerHuman.transform.position, attackerHuman.humanName);
            return true;
        }
        else
        {
            SlowDown();
            Knockback(attackerHuman.transform.position, attackerHuman.bodySize, 1f);
            ChangeColorForTakingDamage();

            return false;
        }
    }

    /// <summary>
    /// The push shrinks as the victim outgrows the attacker: the distance is knockbackFactor /
    /// ((victimSize - attackerSize) / 4 + 1) × power. Equal sizes give knockbackFactor, a victim 2
    /// larger gets two thirds of it, and one 2 smaller gets twice it.
    /// </summary>
    void Knockback(Vector3 enemyPosition, float enemySize, float knockbackPower)
    {
        if (knockbackTween != null) { knockbackTween.Kill(false); }

        knockbackDirection = transform.position - enemyPosition;
        knockbackDirection.Normalize();
        knockbackDirection *= GameManager.Instance.knockbackFactor / ((bodySize - enemySize) / 4f + 1f) * knockbackPower;

        knockbackTargetPosition = transform.position + knockbackDirection;

        knockbackTween = rgbd.DOMove(knockbackTargetPosition, GameManager.Instance.knockbackDuration);
    }

    IEnumerator SlowDownCoroutine()
    {
        yield return GameManager.Instance.slowDownWFS;

        isSlowedDown = false;

        // Normal speed is restored only if the slow factor is still in place, so a newer melee
        // factor is not overwritten.
        if (speedFactor == GameManager.Instance.slowSpeedFactor)
        {
            speedFactor = 1f;
        }

        headAnimation.timeScale = 1f;
    }

    /// <summary>
    /// Does nothing when slowDownDuration is zero or less. The head animation is slowed in the same
    /// ratio as the movement, slowDownMovementSpeed / maxHumanMovementSpeed.
    /// </summary>
    void SlowDown()
    {
        if (GameManager.Instance.slowDownDuration > 0)
        {
            isSlowedDown = true;

            if (afterAttackSpeedFactorTween != null) { afterAttackSpeedFactorTween.Kill(false); }
            speedFactor = GameManager.Instance.slowSpeedFactor;
            headAnimation.timeScale = GameManager.Instance.slowDownMovementSpeed / GameManager.Instance.maxHumanMovementSpeed;

            if (slowDownCoroutine != null) { StopCoroutine(slowDownCoroutine); }
            slowDownCoroutine = StartCoroutine(SlowDownCoroutine());
        }
    }

    /// <summary>
    /// True only when the position is strictly outside the map bounds on either axis.
    /// </summary>
    bool IsHitBorder()
    {
        if (transform.position.x < GameManager.Instance.min_x_position)
        {
            return true;
        }
        if (transform.position.x > GameManager.Instance.max_x_position)
        {
            return true;
        }
        if (transform.position.y < GameManager.Instance.min_y_position)
        {
            return true;
        }
        if (transform.position.y > GameManager.Instance.max_y_position)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the creature at once, with no potions, death text or despawn delay.
    /// </summary>
    public void ConnectionLost()
    {
        if (!isDead)
        {
            isDead = true;
            selfTarget.isDestroyed = true;
            normalMovementSpeed = 0;
            rgbd.velocity = Vector2.zero;
            bodyCollider.enabled = false;
            bodyCollider.gameObject.SetActive(false);

            gameObject.SetActive(false);
        }
    }

    public void Die()
    {
        // Uses a point 5 units off on each axis and a fixed name text in place of a real killer.
        Die(transform.position + Vector3.one * 5f, "KillerName");
    }
    /// <summary>
    /// Turns off physics, bars, collider and the max-level particle at once; the visible end and
    /// the clean-up follow in DieEffectCourutine.
    /// </summary>
    public void Die(Vector3 killerPosition, string killerName)
    {
        isDead = true;
        selfTarget.isDestroyed = true;
        normalMovementSpeed = 0;
        rgbd.velocity = Vector2.zero;
        rgbd.simulated = false;
        barsContainer.gameObject.SetActive(false);

        bodyCollider.enabled = false;
        bodyCollider.gameObject.SetActive(false);
        maxLevelParticle.transform.parent.gameObject.SetActive(false);


        StartCoroutine(DieEffectCourutine(killerPosition, killerName));
        FadePlayerName(true, 1f);
    }

    /// <summary>
    /// For the player, the killer's name is cut to 14 characters and shown for 1 s before the
    /// shared 0.7 s wait and the dead-scene coroutine. A bot only waits 0.7 s and is handed back to
    /// PoolManager.
    /// </summary>
    IEnumerator DieEffectCourutine(Vector3 killerPosition, string killerName)
    {
        if (pController != null)
        {
            pController.ResetHealthFoodIndicator();
            pController.ResetCrateIndicator();
            if (indicatorTextSequence != null) { indicatorTextSequence.Kill(false); }

            if (killerName.Length > 14) { indicatorText.text = "Killed by '" + killerName.Substring(0, 14) + ".'"; }
            else { indicatorText.text = "Killed by '" + killerName + "'"; }

            indicatorText.color = new Color(indicatorText.color.r, indicatorText.color.g, indicatorText.color.b, 1f);

            yield return new WaitForSeconds(1f);
        }

        yield return new WaitForSeconds(0.7f);

        if (pController != null)
        {
            StartCoroutine(GameManager.Instance.GetDeadSceneCourutine());
        }
        else
        {
            PoolManager.Instance.Despawn(gameObject);
        }
    }

    void FadePlayerName(bool fadeOut, float time)
    {
        if (fadeOut)
        {
            StartCoroutine(FadeOutCourutine(time));
        }
        else
        {
            playerName.color = GameManager.Instance.nameColor;
        }
    }

    /// <summary>
    /// The alpha drops by the same deltaTime as the timer, so a 1 s fade takes full alpha down to
    /// about 0.
    /// </summary>
    IEnumerator FadeOutCourutine(float time)
    {
        tempNameColor = GameManager.Instance.nameColor;

        while (time > 0)
        {
            time -= Time.deltaTime;
            tempNameColor.a -= Time.deltaTime;
            playerName.color = tempNameColor;
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    /// <summary>
    /// Spawns currentDeathPotionCount potions in a fan around divideDirection. baseDegree uses
    /// integer division, and the angles alternate in sign while growing. Example: 4 potions give
    /// 150 / 5 = 30, so 0, -30, 60 and -90 degrees. A count of zero spawns nothing.
    /// </summary>
    public void DivideIntoPotions(Vector3 divideDirection)
    {
        pieceList = null;
        pieceList = new GameObject[currentDeathPotionCount];
        baseDegree = 150 / (currentDeathPotionCount + 1);

        tempPiecePosition = transform.position;

        for (int i = 0; i < currentDeathPotionCount; i++)
        {
            pieceList[i] = PoolManager.Instance.Spawn("HealthPotion", new Vector2(transform.position.x, transform.position.y), Quaternion.identity);
            if (pieceList[i] != null)
            {
                tempHealthPotion = pieceList[i].GetComponent<HealthPotion>();
                // Each potion gets heal level 1 or 2 at even odds.
                if (Random.value > 0.5f) { tempHealthPotion.SetHealLevel(2); }
                else { tempHealthPotion.SetHealLevel(1); }
                degree = baseDegree * i;
                dragPositionVector = divideDirection;

                dragPositionVector = Quaternion.Euler(0, 0, degree * Mathf.Pow(-1f, i)) * dragPositionVector;
                tempHealthPotion.Slide(dragPositionVector);
            }
        }
    }

    /// <summary>
    /// The skeleton jumps to the damage colour, is tweened to full alpha over
    /// changeColorStartDuration and then back to white over changeColorEndDuration. Both this and
    /// the stamina tint share one sequence handle, so a new flash replaces the old one.
    /// </summary>
    void ChangeColorForTakingDamage()
    {
        if (damageColorChangeSequence != null) { damageColorChangeSequence.Kill(false); }

        if (headAnimation.Skeleton != null)
        {
            headAnimation.Skeleton.SetColor(GameManager.Instance.damageHumanColor);

            damageColorChangeSequence = DOTween.Sequence()
                .Append(DOTween.ToAlpha(() => GameManager.Instance.damageHumanColor, x => headAnimation.Skeleton.SetColor(x), 1f, GameManager.Instance.changeColorStartDuration))
                .Append(DOTween.To(() => headAnimation.Skeleton.GetColor(), x => headAnimation.Skeleton.SetColor(x), Color.white, GameManager.Instance.changeColorEndDuration));

        }
    }

    void ChangeColorForStaminaPotion()
    {
        if (damageColorChangeSequence != null) { damageColorChangeSequence.Kill(false); }

        if (headAnimation.Skeleton != null)
        {
            headAnimation.Skeleton.SetColor(GameManager.Instance.staminaPotionHumanColor);

            damageColorChangeSequence = DOTween.Sequence()
                .Append(DOTween.ToAlpha(() => GameManager.Instance.staminaPotionHumanColor, x => headAnimation.Skeleton.SetColor(x), 1f, GameManager.Instance.changeColorStartDuration))
                .Append(DOTween.To(() => headAnimation.Skeleton.GetColor(), x => headAnimation.Skeleton.SetColor(x), Color.white, GameManager.Instance.changeColorEndDuration));

        }
    }

    /// <summary>
    /// Both glows are stopped and cleared first, so only one bar glows at a time.
    /// </summary>
    void HealthGlow()
    {
        if (healthGlowSequence != null) { healthGlowSequence.Kill(false); }
        if (staminaGlowSequence != null) { staminaGlowSequence.Kill(false); }
        healthGlow.color = GameManager.Instance.whiteTransparent;
        staminaGlow.color = GameManager.Instance.whiteTransparent;
        healthGlowSequence = DOTween.Sequence()
            .Append(healthGlow.DOFade(1f, GameManager.Instance.barGlowStartDuration))
            .Append(healthGlow.DOFade(0f, GameManager.Instance.barGlowEndDuration));
    }
    void StaminaGlow()
    {
        if (healthGlowSequence != null) { healthGlowSequence.Kill(false); }
        if (staminaGlowSequence != null) { staminaGlowSequence.Kill(false); }
        healthGlow.color = GameManager.Instance.whiteTransparent;
        staminaGlow.color = GameManager.Instance.whiteTransparent;
        staminaGlowSequence = DOTween.Sequence()
            .Append(staminaGlow.DOFade(1f, GameManager.Instance.barGlowStartDuration))
            .Append(staminaGlow.DOFade(0f, GameManager.Instance.barGlowEndDuration));
    }

    /// <summary>
    /// Adds gainStaminaSlotCount slots, clamped to maxStamina. It returns false only for a dead
    /// creature.
    /// </summary>
    public bool DrinkStaminaPotion()
    {
        if (!isDead)
        {
            stamina += GameManager.Instance.gainStaminaSlotCount * (GameManager.Instance.initialMaxStamina / GameManager.Instance.initialMaxStaminaSlotCount);
            if (stamina > maxStamina)
            {
                stamina = maxStamina;
            }

            StaminaGlow();
            ChangeColorForStaminaPotion();
            if (pController != null)
            {
                UIManager.Instance.gamePanel.PlayWaterIconAnimation();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Potion ids already drunk since the last finished attack or reset; a repeat id heals nothing.
    /// </summary>
    List<int> drunkHealthPotionIdList;

    public int DrinkHealthPotion(int healthPotionId, int healLevel)
    {
        // The off-screen tutorial partner cannot heal.
        if (isSetForTutorial && !headAnimationRenderer.isVisible) { return 0; }

        int healAmount = 0;
        if (!isDead && !drunkHealthPotionIdList.Contains(healthPotionId))
        {
            drunkHealthPotionIdList.Add(healthPotionId);
            // Heal level 2 doubles the gain only above level 5; below that every potion heals one
            // unit of gainHealthSlotCount slots.
            if (currentLevel > 5 && healLevel > 1)
            {
                healAmount = 2;
            }
            else
            {
                healAmount = 1;
            }
            
            float healthBef = health;
            health += GameManager.Instance.gainHealthSlotCount * healAmount * (GameManager.Instance.initialMaxHealth / GameManager.Instance.initialMaxHealthSlotCount);
            SetHealth(health);

            // Healing also scores healAmount / 8 of the unit score.
            GainScore(0, 0, true, healAmount / 8f);

            if (pController != null && !pController.isFirstCookieBitten) { pController.FirstCookieBitten(); }

            HealthGlow();
            // The heal particle appears only when health actually rose; at max health SetHealth
            // clamps the gain away and nothing spawns.
            if (pController != null && health > healthBef)
            {
                gainHealthParticle = PoolManager.Instance.Spawn("GainHealthParticle", transform.position, GameManager.Instance.gainHealthParticlePrefab.rotation).transform;
                gainHealthParticle.SetParent(transform);
                gainHealthParticle.localScale = body.localScale;
            }

        }

        return healAmount;
    }
}
