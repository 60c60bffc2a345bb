using UnityEngine;

/// <summary>
/// Marks whether a hit landed on a Human or a Crate.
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
