/*
 * Handles hits from a Human's attack collider. While its owner is attacking and alive, each Body
 * or Crate collider that enters the trigger is recorded in the owner's collidersInAttack and
 * processed only while it is not already listed. A Body hit deals damage along the owner-to-target
 * direction and awards score; a kill also refills stamina and scores by the victim's body size. A
 * Crate hit damages the crate.
 */
using UnityEngine;
using DG.Tweening;
public class AttackTrigger : MonoBehaviour
{
    Human ownerHuman;
    Human attackedHuman;
    private void Awake()
    {
        // The trigger object sits two levels below the Human it belongs to.
        ownerHuman = transform.parent.parent.GetComponent<Human>();
       
    }

    private void OnTriggerEnter2D(Collider2D otherCollider)
    {
        if (ownerHuman.isAttacking)
        {
            if (!ownerHuman.isDead)
            {
                if (otherCollider.CompareTag("Body") || otherCollider.CompareTag("Crate"))
                {
                    // Colliders already in collidersInAttack are skipped, so repeated enters deal
                    // no further damage while they stay listed.
                    if (!ownerHuman.collidersInAttack.Contains(otherCollider))
                    {
                        // Excludes the owner's own body collider.
                        if (otherCollider != ownerHuman.bodyCollider)
                        {
                            ownerHuman.collidersInAttack.Add(otherCollider);

                            if (otherCollider.CompareTag("Body"))
                            {
                                attackedHuman = otherCollider.transform.parent.GetComponent<Human>();
                                bool isKilled = attackedHuman.TakeDamage(ownerHuman,ownerHuman.attackDamage, (otherCollider.transform.position - ownerHuman.transform.position).normalized);
                                if (isKilled)
                                {
                                    // The kill reward is staminaSlotIncreaseForKill slots, where
                                    // one slot is initialMaxStamina / initialMaxStaminaSlotCount.
                                    // For example, 2 slots of 100/5 adds 40, and the total is then
                                    // clamped to maxStamina.
                                    ownerHuman.stamina += GameManager.Instance.staminaSlotIncreaseForKill * (GameManager.Instance.initialMaxStamina / GameManager.Instance.initialMaxStaminaSlotCount);
                                    if(ownerHuman.stamina > ownerHuman.maxStamina)
                                    {
                                        ownerHuman.stamina = ownerHuman.maxStamina;
                                    }
                                    ownerHuman.GainScore(1, 1, true, 1 * attackedHuman.bodySize, false, attackedHuman.firstRankCursor.activeSelf);

                                }
                                else
                                {
                                    ownerHuman.GainScore(1, 0, true, 0.25f, false, false);
                                }
                                
                            }
                            else if (otherCollider.CompareTag("Crate"))
                            {
                                otherCollider.GetComponent<Crate>().TakeDamage(ownerHuman);
                            }
                        }
                    }

                }
            }
        }
        
    }

    


}
