using UnityEngine;

/// <summary>
/// A stamina potion (water pool): the attack trigger that reaches it makes its owner drink it, and
/// it goes back to the pool.
/// </summary>
public class StaminaPotion : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D otherCollider)
    {
        if (otherCollider.GetComponent<AttackTrigger>() == null) return;

        Human ownerHuman = otherCollider.transform.parent.parent.GetComponent<Human>();
        if (ownerHuman.DrinkStaminaPotion())
        {
            PoolManager.Instance.Despawn(gameObject);
        }
    }
}
