/*
 * Shows an unlocked skin's background artwork. SetSkinUnlockScreen sets the sprite and then yields
 * one frame so callers can wait on it; ResetSkinUnlockScreen clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinUnlockPanel : Panel
{
    public Image unlockedSkinBackgroundImage;
    public GameObject twitterButton;
    public GameObject instagramButton;

    void Awake()
    {
    }

    public IEnumerator SetSkinUnlockScreen(SkinController unlockedSkin)
    {
        unlockedSkinBackgroundImage.sprite = unlockedSkin.backgroundWithBody;
        yield return null;
    }

    public void ResetSkinUnlockScreen()
    {
        unlockedSkinBackgroundImage.sprite = null;
    }
}
