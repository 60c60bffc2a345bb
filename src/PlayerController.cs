/*
 * Drives the player's Human each frame. It reads the joystick axes, sets a facing direction that
 * either snaps to the input or eases toward it, rotates the body and sets the Rigidbody2D velocity
 * from that direction times the human's speed. Until the first cookie and the first crate have
 * been bitten (flags kept in PlayerPrefs), it also finds the nearest active health potion and
 * crate in the pool lists, parents a bobbing arrow indicator to each, and pulses a glow on the
 * melee button. Other scripts reach it through Instance to call Turn, the button handlers and
 * FirstCookieBitten or FirstCrateBitten.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CnControls;
using DG.Tweening;

public class PlayerController : MonoBehaviour 
{
	/// <summary>
	/// Set by the first Awake; any later copy removes its own component.
	/// </summary>
	public static PlayerController Instance;
	public Camera gameCamera;
	public Human playerHuman;

	[SerializeField]
	public float minZoomValue;

	[SerializeField]
	public float initialZoomFactor;

	public float maxDirectionMagnitude;
	public float directionMagnitude;

	/// <summary>
	/// Z rotation in degrees that Turn computes from lastDirection.
	/// </summary>
	private float angle;
	private float horizontalMovement;
	private float verticalMovement;

	public bool isStartingFromRevive;

	public Vector3 mouseToWorldPosition;
	public Vector2 velocity;
	public Vector2 direction;
	/// <summary>
	/// Last non-zero, normalized facing, so the body keeps its heading while the player stands
	/// still.
	/// </summary>
	public Vector2 lastDirection;
	private Vector3 cross;

	/// <summary>
	/// Local offsets captured in Awake so indicators and arrows can be put back after reparenting
	/// and tweening.
	/// </summary>
	private Vector3 healthFoodIndicatorPosition;
	private Vector3 healthFoodArrowPosition;

	private Vector3 crateIndicatorPosition;
	private Vector3 crateArrowPosition;

	public Color lowAlphaWhite;

	public Image levelBarImage;
	public Image meleeAttackGlowImage;
	public Button skillButton;
	public Text levelBarText;

	public Transform healthFoodIndicator;
	public Transform healthFoodArrow;

	public Transform crateIndicator;
	public Transform crateArrow;

	[HideInInspector]
	public int comboAttackCount;

	[HideInInspector]
	public bool isFirstCookieBitten;

	[HideInInspector]
	public bool isFirstCrateBitten;

	/// <summary>
	/// Kept so each looping tween can be killed before a new one starts; otherwise the loops would
	/// stack.
	/// </summary>
	private Tweener skillGlowTween, healthFoodArrowTween, crateArrowTween, meleeAttackGlowTween;
	private Rigidbody2D rb2D;
	private Color tempColor;

	private bool isAttackButtonDown;
	/// <summary>
	/// Set by a reset so the next Update re-attaches the indicator even if the nearest potion is
	/// unchanged.
	/// </summary>
	private bool isHealthFoodIndicatorReset;
	private bool isCrateIndicatorReset;

	private Transform nearestHealthPotion;
	/// <summary>
	/// The nearest potion from the previous search. Update re-attaches the indicator when this
	/// differs from nearestHealthPotion.
	/// </summary>
	private Transform lastNearestHealthPotion;

	private Transform nearestCrate;
	private Transform lastNearestCrate;

	private Vector2 inputDirection;
	private Vector2 startDirection;
	/// <summary>
	/// The previous frame's input. A change restarts the eased turn.
	/// </summary>
	private Vector2 lastInputDirection;
	private Vector2 tempInputDirection;

	/// <summary>
	/// Progress from 0 to 1 of the eased turn, raised by rotationSpeedFactor per second.
	/// </summary>
	private float rotateLerpT;
	private Vector3 nearestObjectPosition;
	/// <summary>
	/// Scratch values shared by both nearest-object searches.
	/// </summary>
	private List<Transform> activeObjects;
	private float distanceToNearest;
	private Transform currentObject;

    // Use this for initialization
    void Awake () 
	{
		if(Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(this);
		}

		rb2D = GetComponent<Rigidbody2D>();

		healthFoodIndicatorPosition = healthFoodIndicator.localPosition;
		healthFoodArrowPosition = healthFoodArrow.localPosition;

		crateIndicatorPosition = crateIndicator.localPosition;
		crateArrowPosition = crateArrow.localPosition;
	}

	void OnEnable()
	{
		horizontalMovement = 0;
		verticalMovement = 0;
		lastDirection = Vector2.down;
		cross = Vector3.zero;
		velocity = Vector2.zero;
		angle = 0;
		levelBarText.text = "Level 1";
		levelBarImage.fillAmount = 0f;
		GameManager.Instance.playerboardComboText.text = "0";

		isAttackButtonDown = false;

		// Runs before the flag below is reloaded, so it goes by the flag's value from the previous
		// life.
		ResetHealthFoodIndicator();

		// The key stays 0 until FirstCookieBitten saves 1.
		if(PlayerPrefs.GetInt("FirstCookieBitten", 0) == 0)
		{
			isFirstCookieBitten = false;
		}
		else
		{
			isFirstCookieBitten = true;
		}

		ResetCrateIndicator();

		if (PlayerPrefs.GetInt("FirstCrateBitten", 0) == 0)
		{
			isFirstCrateBitten = false;
		}
		else
		{
			isFirstCrateBitten = true;
		}

		// The glow is shown while either first-time target remains.
		if(!isFirstCookieBitten || !isFirstCrateBitten)
		{
			if (meleeAttackGlowTween != null)
			{
				meleeAttackGlowTween.Kill();
			}

			meleeAttackGlowImage.gameObject.SetActive(true);
            tempColor = meleeAttackGlowImage.color;
            // Alpha starts at 0 so the yoyo fades between 0 and 1 every 0.2 s; -1 loops forever.
            tempColor.a = 0f;
            meleeAttackGlowImage.color = tempColor;
			meleeAttackGlowTween = meleeAttackGlowImage.DOFade(1f, 0.2f).SetLoops(-1, LoopType.Yoyo);
		}
		else
		{
			if(meleeAttackGlowTween != null)
			{
				meleeAttackGlowTween.Kill();
			}

			meleeAttackGlowImage.gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if(!playerHuman.isDead)
		{
			// These timers only advance while the player is alive.
			GameManager.Instance.playerDieTime += Time.deltaTime;
			GameManager.Instance.lastGameTime += Time.deltaTime;

			if(!isFirstCookieBitten)
			{
				FindNearestHealthPotion();

				// Re-attach when the nearest potion changed, or after a reset detached the
				// indicator.
				if(lastNearestHealthPotion != nearestHealthPotion || isHealthFoodIndicatorReset)
				{
					if(nearestHealthPotion != null && nearestHealthPotion.gameObject.activeInHierarchy)
					{
						ResetHealthFoodIndicator();
						isHealthFoodIndicatorReset = false;

						nearestHealthPotion.GetComponent<HealthPotion>().hasIndicator = true;
						healthFoodIndicator.SetParent(nearestHealthPotion);
						// Height is the stored y minus 1 plus the current scale; for example, a
						// stored y of 1.5 and a localScale.y of 0.5 give 1.0.
						healthFoodIndicator.localPosition = new Vector3(0f, healthFoodIndicatorPosition.y - 1f + healthFoodIndicator.localScale.y, 0f);
						healthFoodIndicator.gameObject.SetActive(true);

						// The arrow bobs 0.4 units down and back every 0.2 s.
						healthFoodArrowTween = healthFoodArrow.DOLocalMoveY(healthFoodArrowPosition.y - 0.4f, 0.2f).SetLoops(-1, LoopType.Yoyo);
					}
				}
			}

			if (!isFirstCrateBitten)
			{
				FindNearestCrate();

				if (lastNearestCrate != nearestCrate  || isCrateIndicatorReset)
				{
					if (nearestCrate != null && nearestCrate.gameObject.activeInHierarchy)
					{
						ResetCrateIndicator();
						isCrateIndicatorReset = false;

						nearestCrate.GetComponent<Crate>().hasIndicator = true;
						crateIndicator.SetParent(nearestCrate);
						crateIndicator.localPosition = new Vector3(0 , crateIndicatorPosition.y, 0f);
						crateIndicator.gameObject.SetActive(true);

						crateArrowTween = crateArrow.DOLocalMoveY(crateArrowPosition.y - 0.4f, 0.2f).SetLoops(-1, LoopType.Yoyo);
					}
				}
			}

			// Both first-time targets are done, so the melee glow is removed.
			if(meleeAttackGlowImage.gameObject.activeSelf && isFirstCookieBitten && isFirstCrateBitten)
			{
				if (meleeAttackGlowTween != null)
				{
					meleeAttackGlowTween.Kill();
				}

				meleeAttackGlowImage.gameObject.SetActive(false);
			}

			if (isAttackButtonDown)
			{
				// Called every frame while the button is held, not once per press.
				playerHuman.MeleeAttack();
			}

			// Input sets direction first, then Turn reads lastDirection. Zero input therefore
			// gives zero velocity but keeps the old facing.
			MovementInput();
			Turn();
			velocity = direction * playerHuman.currentMovementSpeed;
			rb2D.velocity = velocity;
		}
	}

	/// <summary>
	/// Forces a facing from outside. The next MovementInput recomputes direction from the stick.
	/// </summary>
	public void Turn(Vector2 directionToTurn)
	{
		direction = directionToTurn;
		lastDirection = direction;
		Turn();
	}

	private void Turn()
	{
		cross = Vector3.Cross(new Vector2(1, 0), lastDirection);
		// Vector2.Angle is unsigned (0 to 180), so the sign of the cross product's z picks the
		// side. For Vector2.down, the angle is 90 and z is -1, so the result is 270, then 360
		// after the +90 below.
		angle = Vector2.Angle(new Vector2(1, 0), lastDirection);

		if(cross.z < 0)
			angle = 360 - angle;

		// Adds a quarter turn, so facing +X gives 90.
		angle += 90;

		if(playerHuman.body.rotation.z != angle)
		{
			playerHuman.body.rotation = Quaternion.Euler(0, 0, angle);
		}
	}

	private void MovementInput()
	{
		horizontalMovement = CnInputManager.GetAxisRaw("Horizontal");
		verticalMovement = CnInputManager.GetAxisRaw("Vertical");

		lastInputDirection = inputDirection;
		inputDirection = new Vector2(horizontalMovement, verticalMovement);
		// Makes diagonals unit length; zero input stays zero.
		inputDirection.Normalize();

		if(!playerHuman.isRotationLerpEnabled)
		{
			direction = inputDirection;
		}

		// Zero directions are skipped so lastDirection holds the final heading.
		if(direction != Vector2.zero)
		{
			lastDirection = new Vector2(direction.x, direction.y);
			lastDirection.Normalize();
		}

		if(playerHuman.isRotationLerpEnabled)
		{
			if(inputDirection != lastInputDirection)
			{
				// When starting from rest, the ease begins at zero, so the first frame already
				// points at the input once normalized.
				if(direction == Vector2.zero)
				{
					startDirection = Vector2.zero;
				}
				else
				{
					startDirection = lastDirection;
				}

				rotateLerpT = 0;
			}

			if(inputDirection != Vector2.zero)
			{
				if(rotateLerpT < 1)
				{
					// For example, a factor of 5 and a frame of 0.02 s add 0.1 per frame, so the
					// turn finishes in 10 frames. After that, direction holds until the input
					// changes.
					rotateLerpT += Time.deltaTime * GameManager.Instance.rotationSpeedFactor;
					direction = Vector2.Lerp(startDirection, inputDirection, rotateLerpT);
					direction.Normalize();
				}
			}
			else
			{
				// Releasing the stick stops the player at once.
				direction = Vector2.zero;
			}
		}
	}

	public void AttackButtonDown()
	{
		isAttackButtonDown = true;
	}

	public void AttackButtonUp()
	{
		isAttackButtonDown = false;
	}

	public void SkillButtonClick()
	{
		playerHuman.DashAttack();
	}

	public void GetPreviousLevel(int score, int currentLevel)
	{
		playerHuman.score = score;
		// Restores the score and lets the Human recompute its level from it.
		playerHuman.UpdateLevelValues(true);
	}

	public void FindNearestHealthPotion()
	{
		activeObjects = PoolManager.Instance.activeHealthPotionsList;

		if(activeObjects.Count > 0)
		{
			// Remembers the previous nearest potion before the search overwrites it.
			currentObject = nearestHealthPotion;

			// Element 0 seeds the search whatever its active state. Later elements must be active
			// and strictly closer, so ties keep the earlier one. An empty list leaves everything
			// unchanged.
			nearestHealthPotion = activeObjects[0];
			nearestObjectPosition = nearestHealthPotion.position;
			distanceToNearest = Vector2.Distance(activeObjects[0].transform.position, transform.position);

			for (int i = 1; i < activeObjects.Count; i++)
			{
				if(activeObjects[i].gameObject.activeInHierarchy && Vector2.Distance(activeObjects[i].transform.position, transform.position) < distanceToNearest)
				{
					nearestHealthPotion = activeObjects[i];
					nearestObjectPosition = nearestHealthPotion.position;
					distanceToNearest = Vector2.Distance(activeObjects[i].transform.position, transform.position);
				}
			}

			// Storing the previous nearest makes Update see a change, and lets the reset clear
			// that potion's hasIndicator.
			if(lastNearestHealthPotion != nearestHealthPotion)
			{
				lastNearestHealthPotion = currentObject;
			}
		}
	}

	public void ResetHealthFoodIndicator()
	{
		// Does nothing once the first cookie is bitten.
		if(!isFirstCookieBitten)
		{
			isHealthFoodIndicatorReset = true;

			if(lastNearestHealthPotion != null)
			{
				lastNearestHealthPotion.GetComponent<HealthPotion>().hasIndicator = false;
			}
			
			if (healthFoodArrowTween != null)
			{
				healthFoodArrowTween.Kill();
			}

			healthFoodIndicator.gameObject.SetActive(false);
			// Detaches the indicator so it no longer follows the old potion; the scale is reset
			// because reparenting changes it.
			healthFoodIndicator.parent = null;
			healthFoodIndicator.localScale = Vector3.one;

			healthFoodArrow.localPosition = healthFoodArrowPosition;
		}
	}

	public void FirstCookieBitten()
	{
		PlayerPrefs.SetInt("FirstCookieBitten", 1);
		PlayerPrefs.Save();
		// The reset must come before the flag is set, because the reset is skipped once the flag
		// is true.
		ResetHealthFoodIndicator();
		isFirstCookieBitten = true;
	}

	public void FindNearestCrate()
	{
		// Same search as for potions, over the pooled crates.
		activeObjects = PoolManager.Instance.activeCratesList;

		if(activeObjects.Count > 0)
		{
			currentObject = nearestCrate;

			nearestCrate = activeObjects[0];
			nearestObjectPosition = nearestCrate.position;
			distanceToNearest = Vector2.Distance(activeObjects[0].transform.position, transform.position);

			for (int i = 1; i < activeObjects.Count; i++)
			{
				if(activeObjects[i].gameObject.activeInHierarchy && Vector2.Distance(activeObjects[i].transform.position, transform.position) < distanceToNearest)
				{
					nearestCrate = activeObjects[i];
					nearestObjectPosition = nearestCrate.position;
					distanceToNearest = Vector2.Distance(activeObjects[i].transform.position, transform.position);
				}
			}

			if (lastNearestCrate = nearestCrate)
			{
				lastNearestCrate = currentObject;
			}
		}
	}

	public void ResetCrateIndicator()
	{
		if(!isFirstCrateBitten)
		{
			isCrateIndicatorReset = true;

			if (lastNearestCrate != null)
			{
				lastNearestCrate.GetComponent<Crate>().hasIndicator = false;
			}

			if (crateArrowTween != null)
			{
				crateArrowTween.Kill();
			}

			crateIndicator.gameObject.SetActive(false);
            crateIndicator.parent = null;
            crateIndicator.localScale = Vector3.one;

            crateArrow.localPosition = crateArrowPosition;
		}
	}

	public void FirstCrateBitten()
	{
		PlayerPrefs.SetInt("FirstCrateBitten", 1);
		PlayerPrefs.Save();
		// The reset runs before the flag is set, for the same reason as with cookies.
		ResetCrateIndicator();
		isFirstCrateBitten = true;
	}
}
