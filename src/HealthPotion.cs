using DG.Tweening;
using UnityEngine;

/// <summary>
/// A health potion (cookie): the attack trigger that reaches it makes its owner drink it, once it
/// healed it goes back to the pool.
/// </summary>
public class HealthPotion : MonoBehaviour
{
    static int lastId;

    [HideInInspector]
    public bool hasIndicator;

    public float slideDistance = 2f;
    public float slideDuration = 0.5f;

    int id;
    int healLevel = 1;
    Tweener slideTween;

    private void Awake()
    {
        id = ++lastId;
    }

    private void OnEnable()
    {
        hasIndicator = false;
    }

    public void SetHealLevel(int level)
    {
        healLevel = level;
    }

    /// <summary>
    /// Slides out along the direction, as it does when it spills from a fighter or a crate.
    /// </summary>
    public void Slide(Vector3 direction)
    {
        if (slideTween != null) slideTween.Kill();
        Vector3 target = transform.position + direction.normalized * slideDistance;
        slideTween = DOTween.To(() => transform.position, p => transform.position = p, target, slideDuration);
    }

    private void OnTriggerEnter2D(Collider2D otherCollider)
    {
        if (otherCollider.GetComponent<AttackTrigger>() == null) return;

        Human ownerHuman = otherCollider.transform.parent.parent.GetComponent<Human>();
        if (ownerHuman.DrinkHealthPotion(id, healLevel) > 0)
        {
            if (hasIndicator)
            {
                PlayerController.Instance.ResetHealthFoodIndicator();
            }
            if (slideTween != null) slideTween.Kill();
            PoolManager.Instance.Despawn(gameObject);
        }
    }
}
