/*
 * Drives one Human as a bot. Every frame it turns the body to face lastDirection, pushes the
 * velocity into the Rigidbody2D, and blends or copies direction toward NewDirection. About every
 * 0.2 s of unpaused time, it runs the routine for the current state: wandering and dash rolls in
 * Idle, fighting or fleeing the nearest human in Targetting, and walking to a point in front of
 * the player in Tutorial. Decisions are random rolls on 0–999, shifted by health, stamina, skill
 * use and a fixed target. Aiming runs through the AttackTurner coroutine, which holds the heading
 * via isRotating and then attacks or may dash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Brain : MonoBehaviour
{
    public enum AIDifficulty
    {
        Dumb,
        Easy,
        Normal,
        Hard,
        Hunter
    }
    public AIDifficulty difficulty;

    public enum AIState
    {
        Idle,
        Farming,
        Targetting,
        Tutorial
    }
    public AIState state;

    public enum AttackType
    {
        Dash,
        Melee,
        None
    }
   
    
    /// <summary>
    /// The setter saves the previous value in lastNewDirection, which Update compares against to
    /// restart its rotation blend. It also normalizes the stored value; a zero vector stays zero.
    /// </summary>
    public Vector2 NewDirection
    {
        get { return newDirection; }
        set
        {
            lastNewDirection = newDirection;
            newDirection = value;
            newDirection.Normalize();
        }
    }

    Vector2 newDirection;
    Vector2 lastNewDirection;
    Vector2 startDirection;
    /// <summary>
    /// Z rotation in degrees last computed by Turn, in the range 90 to 450.
    /// </summary>
    public float angle;
    /// <summary>
    /// Threshold for movementDecisionTimer. MovementAI advances that timer by one frame's deltaTime
    /// per call, not by the elapsed time between calls.
    /// </summary>
    public float movementDecisionRate;
    float movementDecisionTimer;
    float randomValue;
    /// <summary>
    /// Gates the 0.2 s decision tick and CheckBoundaries. Negative values (-0.5 from TurnRandom, -3
    /// when the tutorial ends) hold both off until the timer climbs back past zero.
    /// </summary>
    float stateTimer;
    float horizontalMovement;
    float verticalMovement;
    float attackTimer;
    float attackCoolDown;
    public bool turningBack;
    /// <summary>
    /// Set each check by CheckBoundaries: true while within the random edge margin.
    /// </summary>
    public bool isOnEdge;
    public bool canAttack;
    Vector2 right = new Vector2(1, 0);
    Vector2 left = new Vector2(-1, 0);
    Vector2 up = new Vector2(0, 1);
    Vector2 down = new Vector2(0, -1);
    float rotateLerpT;
    /// <summary>
    /// True while an AttackTurner coroutine waits; it pauses the decision tick so the chosen
    /// heading is held.
    /// </summary>
    public bool isRotating;

    public Vector2 direction;
    public Vector2 lastDirection;
    Vector2 lineDirection;
    public Vector2 velocity;
    Rigidbody2D rb2D;
    Vector3 cross;

    public enum AttackableType
    {
        Human,
        Crate,
        HealthPotion,
        StaminaPotion
    }

    /// <summary>
    /// Goal point for Tutorial, refreshed by SetForTutorial on each tutorial tick.
    /// </summary>
    Vector3 inFrontOfPlayer;
    /// <summary>
    /// Seconds spent in Tutorial; after tutorialAIMaxTime the state falls back to Idle.
    /// </summary>
    float tutorialAITime;
    float tutorialAIMaxTime = 5;
    Human ownerHuman;

    /// <summary>
    /// Set by AttackTarget. While true, TargetAI pursues fixedTarget instead of the nearest human,
    /// and Update turns faster.
    /// </summary>
    bool isTargetFixed;
    /// <summary>
    /// Marks that the current collision has already been handled; it is cleared at the end of
    /// OnCollisionEnter2D.
    /// </summary>
    bool isCollisionProcessed;
    Target fixedTarget; 
    Coroutine collisionLimiterCoroutine;
    /// <summary>
    /// lastDirection starts as up so that Turn has a non-zero facing before any movement.
    /// </summary>
    private void Awake()
    {
        ownerHuman = GetComponent<Human>();
        rb2D = GetComponent<Rigidbody2D>();
        velocity = Vector2.zero;
        direction = Vector2.zero;
        lastDirection = Vector2.up;
    }

    /// <summary>
    /// Resets state each time the object is enabled. movementDecisionTimer starts at
    /// movementDecisionRate, so the first MovementAI call picks a random heading at once.
    /// </summary>
    private void OnEnable()
    {
        isOnEdge = false;
        turningBack = false;
        isRotating = false;
        state = AIState.Idle;

        turningBack = false;
        lastDirection = Vector2.up;

        cross = Vector3.zero;
        velocity = Vector2.zero;

        angle = 0;

        movementDecisionTimer = movementDecisionRate;
        canAttack = true;
        isCollisionProcessed = false;
    }

   
    private void Update()
    {
        if (!ownerHuman.isDead)
        {
            // Tutorial ends after tutorialAIMaxTime seconds, or below once the bot is within 0.5
            // units of its goal (0.25 is the squared distance).
            if (state == AIState.Tutorial)
            {
                tutorialAITime += Time.deltaTime;
                if (tutorialAITime >= tutorialAIMaxTime)
                {
                    state = AIState.Idle;
                }
            }

            if (state == AIState.Tutorial)
            {
                if ((inFrontOfPlayer - transform.position).sqrMagnitude < 0.25f)
                {
                    state = AIState.Idle;
                    // The negative values delay the next decision tick and boundary checks by
                    // about 3 s, and push back MovementAI's next random heading.
                    stateTimer = -3;
                    movementDecisionTimer = -3;
                }
            }

            // Facing is frozen while the attack is starting.
            if (!ownerHuman.isStartingAttack)
            {
                Turn();
            }

            // Applies the velocity computed at the end of the previous frame, so movement lags the
            // direction change by one frame.
            rb2D.velocity = velocity;

            if (stateTimer >= 0)
            {
                if (state != AIState.Tutorial)
                {
                    CheckBoundaries();
                }   
            }

            if (!turningBack)
            {
                if (!isRotating)
                {
                    stateTimer += Time.deltaTime;
                    // Decisions run at most once per 0.2 s, and the timer only advances while not
                    // turning back or aiming.
                    if (stateTimer > 0.2f)
                    {
                        stateTimer = 0;

                        switch (state)
                        {
                            case AIState.Idle:
                                MovementAI();
                                break;
                            case AIState.Farming:

                                break;
                            case AIState.Targetting:
                                // Targetting requires nearestHuman to be set; the vector passed
                                // runs from this bot to it.
                                TargetAI(ownerHuman.nearestHuman.transform.position - transform.position);
                                break;
                            case AIState.Tutorial:
                                SetForTutorial();
                                break;
                            default:
                                break;
                        }

                        if (state == AIState.Idle)
                        {
                            if (direction == Vector2.zero)
                            {
                                movementDecisionTimer = 0;
                                MovementAI();
                            }
                        }
                    }


                }
            }

            float lerpValue = 0;
            // The lerp rate is redrawn every frame: 5–8 per second for player-targeting bots,
            // fixed targets and the tutorial, otherwise 3–6.
            if (ownerHuman.playerTargeter || isTargetFixed || state == AIState.Tutorial)
            {
                lerpValue = Random.Range(5f, 8f);
            }
            else
            {
                lerpValue = Random.Range(3f, 6f);
            }

            // Without rotation lerp, the heading snaps straight to NewDirection.
            if (!ownerHuman.isRotationLerpEnabled)
            {
                direction = NewDirection;
            }

            

            // lastDirection keeps the last non-zero heading, so Turn and TurnBackRandom still have
            // a facing while the bot is stopped.
            if (direction != Vector2.zero)
            {
                lastDirection = direction;
                lastDirection.Normalize();
            }

            if (ownerHuman.isRotationLerpEnabled)
            {
                // lastNewDirection only changes when NewDirection is set, so after any change this
                // test stays true. Each frame therefore restarts from the current heading and
                // covers the fraction deltaTime × lerpValue of the remaining turn. For example, at
                // 60 fps with a rate of 6, each frame covers 10 %, which eases the turn in.
                if (NewDirection != lastNewDirection)
                {
                    if (direction == Vector2.zero)
                    {
                        startDirection = Vector2.zero;
                    }
                    else
                    {
                        startDirection = lastDirection;
                    }

                    rotateLerpT = 0;
                }
                // A zero target stops the bot at once instead of blending toward zero.
                if (NewDirection != Vector2.zero)
                {
                    if (rotateLerpT < 1)
                    {
                        rotateLerpT += Time.deltaTime * lerpValue;
                        direction = Vector2.Lerp(startDirection, NewDirection, rotateLerpT);
                        direction.Normalize();
                    }
                }
                else
                {
                    direction = Vector2.zero;
                }
            }

            // direction is unit length or zero, so the speed comes only from currentMovementSpeed.
            velocity = direction * ownerHuman.currentMovementSpeed;
           
        }
    }

    /// <summary>
    /// Snaps direction and facing to directionToTurn at once; Update then steers from there toward
    /// NewDirection.
    /// </summary>
    public void Turn (Vector2 directionToTurn)
    {
        direction = directionToTurn;
        lastDirection = direction;
        Turn();
    }
    /// <summary>
    /// Converts lastDirection into a Z rotation. Vector2.Angle gives 0–180 from +x, a negative
    /// cross-product z moves the result into the 180–360 range, and adding 90 points the body's
    /// local down axis along the heading. SetForTutorial likewise treats -body.up as the front. For
    /// example, (0,-1) gives Angle 90, negative z makes it 270, and plus 90 gives 360.
    /// </summary>
    void Turn()
    {
        cross = Vector3.Cross(new Vector2(1, 0), lastDirection);
        angle = Vector2.Angle(new Vector2(1, 0), lastDirection);

        if (cross.z < 0)
        {
            angle = 360 - angle;
        }
        angle += 90;

        if (ownerHuman.body.rotation.z != angle)
        {
            ownerHuman.body.rotation = Quaternion.Euler(0, 0, angle);
        }
    }

    /// <summary>
    /// The threshold is a random 1–2 slots, one slot being initialMaxStamina /
    /// initialMaxStaminaSlotCount, so repeated calls can disagree. For example, 100/5 gives a
    /// threshold between 20 and 40.
    /// </summary>
    public bool HaveLowStamina()
    {
        return ownerHuman.stamina <= Random.Range(1f, 2f) 
            * (GameManager.Instance.initialMaxStamina / GameManager.Instance.initialMaxStaminaSlotCount);
    }

    /// <summary>
    /// Same random 1–2 slot threshold as HaveLowStamina, applied to health.
    /// </summary>
    public bool HaveLowHealth()
    {
        return ownerHuman.health <= Random.Range(1f, 2f) 
            * (GameManager.Instance.initialMaxHealth / GameManager.Instance.initialMaxHealthSlotCount);
    }

    /// <summary>
    /// Exact equality, so any shortfall at all counts as not full.
    /// </summary>
    public bool HaveFullHealth()
    {
        return ownerHuman.health == ownerHuman.maxHealth;
    }

    public bool HaveFullStamina()
    {
        return ownerHuman.stamina == ownerHuman.maxStamina;
    }

   

    /// <summary>
    /// Makes two independent rolls. The first runs only if an attack is possible: 750 or more
    /// dashes and less melees. With no stamina for an attack, the roll drops below zero, so it
    /// always melees. Skill use adds 250, raising the dash chance from 25 % to 50 %. The second
    /// roll re-decides isTargetFixed.
    /// </summary>
    void AttackTarget()
    {
        if (ownerHuman.canAttack)
        {
            randomValue = Random.Range(0, 1000);
            if (!ownerHuman.HaveStaminaToAttack())
            {
                randomValue -= 1000;
            }
            else if (ownerHuman.usingSkill)
            {
                randomValue += 250;
            }

            if(randomValue >= 750)
            {
                ownerHuman.DashAttack();
            }
            else
            {
                ownerHuman.MeleeAttack();
            }
        }

        // The keep-or-pick roll is 0–999 plus current stamina, plus 500 if the fixed target is
        // still the living nearest human, minus a quarter of that human's health. It needs 500
        // within a random targeting distance, or 750 beyond it. For example, 300 + 100 − 200/4 =
        // 350 drops even a near target.
        randomValue = Random.Range(0, 1000);
        randomValue += ownerHuman.stamina;
      
        if (isTargetFixed)
        {
            if (ownerHuman.nearestHuman != null)
            {
                if (!ownerHuman.nearestHuman.isDead)
                {
                    if (ownerHuman.nearestHuman.selfTarget == fixedTarget)
                    {
                        randomValue += 500;
                    }
                }
            }
        }
        
        if (ownerHuman.nearestHuman != null)
        {
            if (!ownerHuman.nearestHuman.isDead)
            {
                randomValue -= ownerHuman.nearestHuman.health / 4;

                if (Vector2.Distance(ownerHuman.nearestHuman.transform.position, transform.position)
               < Random.Range(GameManager.Instance.minTargetingDistance, GameManager.Instance.maxTargetingDistance))
                {
                    if (randomValue >= 500)
                    {
                        isTargetFixed = true;
                        fixedTarget = ownerHuman.nearestHuman.selfTarget;
                    }
                    else
                    {
                        isTargetFixed = false;
                    }
                }
                else
                {
                    if (randomValue >= 750)
                    {
                        isTargetFixed = true;
                        fixedTarget = ownerHuman.nearestHuman.selfTarget;
                    }
                    else
                    {
                        isTargetFixed = false;
                    }
                }
                
            }
            else
            {
                isTargetFixed = false;
            }
        }
        else
        {
            isTargetFixed = false;
        }
    }

    /// <summary>
    /// Chooses the reaction to a human; targetdirection points from this bot toward it.
    /// </summary>
    void HumanTarget(Vector2 targetdirection)
    {
        
        // Flees without rolling while the player is nearest and its immunityTimer has not reached
        // immunityCooldown, or while the target has isSetForTutorial set.
        if ((ownerHuman.nearestHuman == GameManager.Instance.player
            && GameManager.Instance.player.immunityTimer < GameManager.Instance.immunityCooldown)
            || ownerHuman.nearestHuman.isSetForTutorial)
        {
            NewDirection = -targetdirection;
            NewDirection.Normalize();
            return;
        }
        

        randomValue = Random.Range(0, 1000);

        // At low health it charges only on a roll over 900: 10 %, or about 60 % with a fixed
        // target, since +500 makes the range 500–1499. Otherwise it heads for a nearby health
        // potion or flees.
        if (HaveLowHealth())
        {
            if (isTargetFixed)
            {
                randomValue += 500;
            }
            if (randomValue > 900)
            {
                NewDirection = targetdirection;
                NewDirection.Normalize();

                StartCoroutine(AttackTurner(Random.Range(0.1f, 0.4f), true));
                return;
            }
            else
            {
                bool haveTurnedToHealthPotion = TurnToHealthPotionIfNear();
                if (!haveTurnedToHealthPotion)
                {
                    NewDirection = -targetdirection;
                    NewDirection.Normalize();

                    StartCoroutine(AttackTurner(Random.Range(0.4f, 1f), false));
                    return;
                }
            }
        }
        else
        {
            
            // When healthy, it fights on a roll over 200, about 80 %. A fixed target raises this
            // and low stamina lowers it by 250. If there is a current target and it can attack, it
            // strikes now; otherwise it first aims at the target through AttackTurner.
            if (isTargetFixed)
            {
                randomValue += 500;
            }
          
            if (HaveLowStamina())
            {
                randomValue -= 250;
            }
            if (randomValue > 200)
            {
                if (ownerHuman.currentTarget != null && ownerHuman.canAttack)
                {
                    AttackTarget();
                }
                else
                {
                    NewDirection = targetdirection;
                    NewDirection.Normalize();

                    StartCoroutine(AttackTurner(Random.Range(0.2f, 0.6f), true));
                    return;
                }
            }
            else
            {
                // Losing the roll sends it toward a nearby stamina potion, or away from the target
                // when none is in range.
                bool haveTurnedToStaminaPotion = TurnToStaminaPotionIfNear();
                if (!haveTurnedToStaminaPotion)
                {
                    NewDirection = -targetdirection;
                    NewDirection.Normalize();

                    StartCoroutine(AttackTurner(Random.Range(0.4f, 1f), false));
                    return;
                }
            }
        }

        
    }

    /// <summary>
    /// With a fixed target, targetdirection is ignored. A Human target is handled by HumanTarget
    /// using the live direction to it, and a Crate is only attacked when an attack is ready.
    /// Without a fixed target, the nearest living human is engaged if playerTargeter is set or it
    /// lies within a random targeting distance.
    /// </summary>
    public void TargetAI(Vector2 targetdirection)
    {
       
        if (isTargetFixed)
        {
            if (fixedTarget.targetType == Target.TargetType.Human)
            {
                
                HumanTarget(fixedTarget.transform.position - transform.position);
            }
            else
            {
                if (fixedTarget.targetType == Target.TargetType.Crate)
                {
                    if (ownerHuman.canAttack)
                    {
                        AttackTarget();
                    }
                }
            }
            
        }
        else
        {
           
            if (ownerHuman.nearestHuman != null && !ownerHuman.nearestHuman.isDead)
            {
                if(ownerHuman.playerTargeter || Vector2.Distance(ownerHuman.nearestHuman.transform.position, transform.position)
               < Random.Range(GameManager.Instance.minTargetingDistance, GameManager.Instance.maxTargetingDistance))
                {
                    if(ownerHuman.nearestHuman != null)
                    {
                        HumanTarget(targetdirection);
                    }
                }
            }
        }
               
    }

    /// <summary>
    /// Idle logic. It may first pick a new random heading, then makes one roll. Near another human,
    /// a roll over 250 (about 75 %) backs away and may dash after the aim delay; otherwise it seeks
    /// a stamina potion if not full. Far from everyone, it dashes on a roll over 500, shifted by
    /// skill use (+200), playerTargeter (−400) and low stamina (−250); otherwise it seeks a stamina
    /// potion.
    /// </summary>
    public void MovementAI()
    {
        movementDecisionTimer += Time.deltaTime;
        if (movementDecisionTimer > movementDecisionRate)
        {
            GetNewPosition(false);

        }

        randomValue = Random.Range(0, 1000);

        if (ownerHuman.nearestHuman != null
            && Vector2.Distance(ownerHuman.nearestHuman.transform.position, transform.position)
               < Random.Range(GameManager.Instance.minTargetingDistance, GameManager.Instance.maxTargetingDistance))
        {
            if (randomValue > 250)
            {
                NewDirection = -(ownerHuman.nearestHuman.transform.position - transform.position);
                NewDirection.Normalize();
                StartCoroutine(AttackTurner(Random.Range(1f, 1.5f),false));
            }
            else
            {
                if(!HaveFullStamina())
                {
                    TurnToStaminaPotionIfNear();
                }

            }
        }
        else
        {
            if (ownerHuman.usingSkill)
            {
                randomValue += 200;
            }
            if (ownerHuman.playerTargeter)
            {
                randomValue -= 400;
            }

            if (HaveLowStamina())
            {
                randomValue -= 250;
            }
            if (randomValue > 500)
            {
                ownerHuman.DashAttack();
                return;
            }
            else
            {
                TurnToStaminaPotionIfNear();
            }
        }
       

       
    }

    /// <summary>
    /// Heads for the nearest stamina potion if it lies within a random targeting distance, then
    /// holds the aim for 0.4–1 s, and reports whether it turned. With no active potions, AIManager
    /// returns its stored position, which is tested the same way.
    /// </summary>
    bool TurnToStaminaPotionIfNear()
    {
        Vector3 targetPotion = AIManager.Instance.RequestClosestStaminaPotion(transform.position);
        if (Vector2.Distance(targetPotion, transform.position)
            < Random.Range(GameManager.Instance.minTargetingDistance, GameManager.Instance.maxTargetingDistance))
        {
            
            NewDirection = targetPotion - transform.position;
            NewDirection.Normalize();
            StartCoroutine(AttackTurner(Random.Range(0.4f, 1f), false));
            return true;
        }
        else
        {
            return false;
        }

        
    }

    /// <summary>
    /// Health-potion counterpart of TurnToStaminaPotionIfNear, with the same distance test and aim
    /// delay.
    /// </summary>
    bool TurnToHealthPotionIfNear()
    {
        Vector3 targetPotion = AIManager.Instance.RequestClosestHealthPotion(transform.position);
        if (Vector2.Distance(targetPotion, transform.position)
            < Random.Range(GameManager.Instance.minTargetingDistance, GameManager.Instance.maxTargetingDistance))
        {

            NewDirection = targetPotion - transform.position;
            NewDirection.Normalize();
            StartCoroutine(AttackTurner(Random.Range(0.4f, 1f), false));
            return true;
        }
        else
        {
            return false;
        }


    }

    /// <summary>
    /// Picks a random heading, or the reverse of the current direction when turnBack is set, and
    /// restarts the heading timer. A random point very close to the centre normalizes to zero.
    /// </summary>
    public void GetNewPosition(bool turnBack)
    {
        if (!turnBack)
        {
            NewDirection = Random.insideUnitCircle;
        }
        else
        {
            NewDirection = -direction;
        }
        
        NewDirection.Normalize();
        movementDecisionTimer = 0;
    }

    /// <summary>
    /// Steers toward pieceDirection and restarts the heading timer, so MovementAI keeps this
    /// heading until the timer passes movementDecisionRate again.
    /// </summary>
    public void RunToPieces(Vector2 pieceDirection)
    {
        movementDecisionTimer = 0;
        NewDirection = pieceDirection;
        NewDirection.Normalize();
    }

    /// <summary>
    /// Each edge uses a random 0–2 unit margin, redrawn on every check, so bots turn at varying
    /// distances. Only the first matching edge, in x-max, x-min, y-max, y-min order, is handled per
    /// call.
    /// </summary>
    void CheckBoundaries()
    {
        if (transform.position.x > GameManager.Instance.max_x_position - Random.Range(0f, 2f))
        {
            TurnRandom(Vector2.left);
            isOnEdge = true;
        }
        else if (transform.position.x < GameManager.Instance.min_x_position + Random.Range(0f, 2f))
        {
            TurnRandom(Vector2.right);
            isOnEdge = true;
        }
        else if (transform.position.y > GameManager.Instance.max_y_position - Random.Range(0f, 2f))
        {
            TurnRandom(Vector2.down);
            isOnEdge = true;
        }
        else if (transform.position.y < GameManager.Instance.min_y_position + Random.Range(0f, 2f))
        {
            TurnRandom(Vector2.up);
            isOnEdge = true;
        }
        else
        {
            isOnEdge = false;
        }
    }

    /// <summary>
    /// Holds the current heading for aimTime by pausing decisions, then either runs AttackTarget or
    /// rolls for a dash. The dash roll is 0–999, with +400 for skill use or low health, −400 for
    /// low stamina, and −400 when playerTargeter is set and the nearest human is beyond a random
    /// targeting distance. Above 500, with an attack ready and enough stamina, it dashes.
    /// </summary>
    IEnumerator AttackTurner(float aimTime,bool isAttacking)
    {
        isRotating = true;
        yield return new WaitForSeconds(aimTime);
        isRotating = false;

        if (!ownerHuman.isDead)
        {
            if (isAttacking)
            {
                AttackTarget();
            }
            else
            {
                randomValue = Random.Range(0, 1000);

                if (ownerHuman.usingSkill)
                {
                    randomValue += 400;
                }

                if (HaveLowHealth())
                {
                    randomValue += 400;
                }

                if (HaveLowStamina())
                {
                    randomValue -= 400;
                }
                if(ownerHuman.playerTargeter)
                {
                    if (Vector2.Distance(ownerHuman.nearestHuman.transform.position, transform.position)
                   > Random.Range(GameManager.Instance.minTargetingDistance, GameManager.Instance.maxTargetingDistance))
                    {
                        randomValue -= 400;
                    }
                }
                

                if (randomValue > 500 && ownerHuman.canAttack)
                {
                    if (ownerHuman.HaveStaminaToAttack())
                    {
                        ownerHuman.DashAttack();
                    }
                    
                }
            }
        }
    }
    
    /// <summary>
    /// Rolls 0–999 on bumping a Crate, HealthPotion or Pool. For crates it melees on 400 or more
    /// (60 %), dashes on 200–399 (melee if out of stamina), and otherwise turns away. For health
    /// potions the roll shifts by ±250 for low or full health, then melees from 300 and dashes from
    /// 50. For pools it shifts by ±250 for low or full stamina and dashes from 250 if stamina
    /// allows, otherwise turns away.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (state == AIState.Tutorial)
        {
            // In the tutorial, any hit other than the player's body or attack trigger causes a
            // dash, and isCollisionProcessed makes this collision skip the tag handling below.
            if (other.collider != GameManager.Instance.player.bodyCollider 
                && other.collider != GameManager.Instance.player.attackTrigger)
            {

                isCollisionProcessed = true;
                ownerHuman.DashAttack();

            }
        }


        if (!isCollisionProcessed)
        {
            randomValue = Random.Range(0, 1000);


            if (other.collider.CompareTag("Crate"))
            {
                if (randomValue >= 400)
                {
                    ownerHuman.MeleeAttack();

                }
                else if (randomValue >= 200)
                {
                    if (ownerHuman.HaveStaminaToAttack())
                    {
                        ownerHuman.DashAttack();
                    }
                    else
                    {
                        ownerHuman.MeleeAttack();
                    }
                }
                else
                {
                    TurnBackRandom(other);
                }

                isCollisionProcessed = true;
            }
            else if (other.collider.CompareTag("HealthPotion"))
            {
                if (HaveLowHealth())
                {
                    randomValue += 250;
                }
                else if (HaveFullHealth())
                {
                    randomValue -= 250;
                }

                if (randomValue >= 300)
                {
                    ownerHuman.MeleeAttack();

                }
                else if (randomValue >= 50)
                {
                    if (ownerHuman.HaveStaminaToAttack())
                    {
                        ownerHuman.DashAttack();
                    }
                    else
                    {
                        ownerHuman.MeleeAttack();
                    }
                }
                else
                {
                    TurnBackRandom(other);
                }

                isCollisionProcessed = true;
            }
            else if (other.collider.CompareTag("Pool"))
            {
                if (HaveLowStamina())
                {
                    randomValue += 250;
                }
                else if (HaveFullStamina())
                {
                    randomValue -= 250;
                }

                if (randomValue >= 250)
                {
                    if (ownerHuman.HaveStaminaToAttack())
                    {
                        ownerHuman.DashAttack();
                    }
                    else
                    {
                        TurnBackRandom(other);
                    }
                }
                else
                {
                    TurnBackRandom(other);
                }
                isCollisionProcessed = true;
            }
        }

        // Cleared here so the flag only covers this one collision.
        isCollisionProcessed = false;

        



    }

    /// <summary>
    /// Turns along the first contact's normal when there is one; otherwise it turns back along
    /// -lastDirection.
    /// </summary>
    void TurnBackRandom(Collision2D collision)
    {
        if(collision.contacts.Length > 0)
        {
            TurnRandom(collision.contacts[0].normal);
        }
        else
        {
            TurnRandom(-lastDirection);
        }
        
    }

    /// <summary>
    /// Adds up to half a unit of random jitter before normalizing. For example, left (-1,0) plus
    /// (0.3,0.4) gives about (-0.87,0.49). direction is set directly as well, so Update's blend
    /// starts from the new heading. The -0.5 stateTimer pauses boundary checks and decisions while
    /// the bot moves off.
    /// </summary>
    void TurnRandom(Vector2 directionToTurn)
    {
        direction = directionToTurn + Random.insideUnitCircle / 2;
        direction.Normalize();
        NewDirection = direction;
        stateTimer = -.5f;
    }

    /// <summary>
    /// Heads for the point 3 units along -body.up from the player. Update treats that point as
    /// reached within 0.5 units. The tutorial tick calls this again, so the point follows the
    /// player.
    /// </summary>
    public void SetForTutorial()
    {
        state = AIState.Tutorial;

        inFrontOfPlayer = GameManager.Instance.player.transform.position - GameManager.Instance.player.body.up * 3f;
        NewDirection = inFrontOfPlayer - ownerHuman.transform.position;
        NewDirection.Normalize();
    }
}
