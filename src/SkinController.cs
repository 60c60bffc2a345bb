using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data of one skin. Gatcha skins are won piece by piece (gatchaSkinPieceArray marks the pieces
/// found); ad skins unlock after adWatchCount rewarded videos, one every adWatchCooldown hours.
/// </summary>
public class SkinController
{
    public string skinName;
    public string header;
    public Sprite backgroundWithBody;
    public bool isLocked;

    public bool[] gatchaSkinPieceArray;
    public int[] gatchaSkinPieceRarityValueArray;
    public List<Sprite> gatchaSkinPieceSpriteList = new List<Sprite>();

    public int adWatchCount;
    public int adWatchCooldown;

    public Color skinColor;
    public Color maxLevelParticleColor;
}
