using UnityEngine;

/// <summary>
/// Marks whether a hit landed on a Human or a Crate.
/// </summary>
public class AttackedTarget
{
    public Type type;

    public enum Type
    {
        Human,
        Crate
    }

    public bool isDestroyed;
}
