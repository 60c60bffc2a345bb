using UnityEngine;

/// <summary>
/// The target that a Human or a crate presents to attacks.
/// </summary>
public class Target : MonoBehaviour
{
    public TargetType targetType;

    public enum TargetType
    {
        Human,
        Crate
    }

    public bool isDestroyed;
}
