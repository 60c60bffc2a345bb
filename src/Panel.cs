/*
 * Base component for UI panels, carrying the panel's type, popup flags and optional filter image,
 * which subclasses such as DeadPanel inherit.
 */
using UnityEngine;

public class Panel : MonoBehaviour
{
    public Panel.Type panelType;
    public bool isAlwaysPopup;
    [HideInInspector]
    public bool isCurrentlyPopup;
    public GameObject filterImage;

    /// <summary>
    /// Values step by 10; DeadPanel compares the current panel against Dead.
    /// </summary>
    public enum Type
    {
        None = 0,
        Game = 10,
        Dead = 20,
        First = 30,
        Tutorial = 40,
        Rate = 50,
        Settings = 60,
        Revive = 70,
        Screenshot = 80,
        Skins = 90,
        SkinUnlock = 100,
        ConnectionLost = 110,
        SkillPopup = 120,
        WatchSkinAdPanel = 130,
        TrySkinPanel = 140,
        LockUI = 150,
        Empty = 160
    }
}
