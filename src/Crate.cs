/*
 * Counts hits on a pooled crate. The hit that reaches hitsToBreak marks its Target destroyed,
 * scores the attacker, spills pooled health potions and sends the crate back to the pool. OnEnable
 * clears the count and the indicator flag, so a reused crate starts whole.
 */
using UnityEngine;

/// <summary>
/// A breakable crate: it breaks on its last hit, scores for the attacker and spills health potions.
/// </summary>
public class Crate : MonoBehaviour
{
    [HideInInspector]
    public bool hasIndicator;

    public int hitsToBreak = 3;
    public float breakScoreFactor = 1f;
    public int healthPotionCount = 2;

    Target selfTarget;
    int hitCount;

    private void Awake()
    {
        selfTarget = GetComponent<Target>();
    }

    private void OnEnable()
    {
        hitCount = 0;
        hasIndicator = false;
        selfTarget.isDestroyed = false;
    }

    public void TakeDamage(Human attackerHuman)
    {
        // Bots have no pController; for the player, the first crate bite is reported once.
        if (attackerHuman.pController != null && !attackerHuman.pController.isFirstCrateBitten)
        {
            attackerHuman.pController.FirstCrateBitten();
        }

        hitCount++;
        // With hitsToBreak at 3, the first two hits only count, and the third breaks the crate. A
        // value of 0 or 1 breaks on the first hit.
        if (hitCount >= hitsToBreak)
        {
            Break(attackerHuman);
        }
    }

    void Break(Human attackerHuman)
    {
        selfTarget.isDestroyed = true;

        attackerHuman.GainScore(0, 0, true, breakScoreFactor, true);

        for (int i = 0; i < healthPotionCount; i++)
        {
            GameObject potion = PoolManager.Instance.Spawn("HealthPotion", transform.position, Quaternion.identity);
            // When the pool is empty Spawn gives null, and that potion is skipped.
            if (potion != null)
            {
                HealthPotion healthPotion = potion.GetComponent<HealthPotion>();
                healthPotion.SetHealLevel(1);
                healthPotion.Slide(Random.insideUnitCircle.normalized);
            }
        }

        if (hasIndicator)
        {
            // Only the crate marked as carrying the indicator resets it.
            PlayerController.Instance.ResetCrateIndicator();
        }

        PoolManager.Instance.Despawn(gameObject);
    }
}
