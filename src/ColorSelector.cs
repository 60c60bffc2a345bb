/*
 * Implements a skin picker. It waits until the SkeletonGraphic has a skeleton, then shows the
 * saved default skin and its body colour. Next and previous step skinId through
 * defaultSkinNameList with wrap-around and save each choice through SaveManager. humanColorList is
 * indexed by the same id, so it needs at least as many entries as the skin list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

public class ColorSelector : MonoBehaviour
{
   

    int skinId;
    public Image bodyColor;
    public SkeletonGraphic skinAnimation;


    private void OnEnable()
    {
        StartCoroutine(Starter());
    }

    IEnumerator Starter()
    {
        yield return new WaitWhile(()=> skinAnimation.Skeleton == null);
        yield return null;

        skinId = SaveManager.Instance.state.defaultSkinId;
        skinAnimation.Skeleton.SetSkin(GameManager.Instance.defaultSkinNameList[skinId]);
        bodyColor.color = GameManager.Instance.humanColorList[skinId];


    }

    public void GetNextColor()
    {

        // Wraps from the last index back to 0; GetPrevColor wraps from 0 to the last index.
        if (skinId == GameManager.Instance.defaultSkinNameList.Count - 1)
        {
            skinId = 0;
        }
        else
        {
            skinId += 1;
        }

        SaveManager.Instance.SetDefaultSkinColor(skinId);
        skinAnimation.Skeleton.SetSkin(GameManager.Instance.defaultSkinNameList[skinId]);
        bodyColor.color = GameManager.Instance.humanColorList[skinId];

    }

    public void GetPrevColor()
    {
        if (skinId == 0)
        {
            skinId = GameManager.Instance.defaultSkinNameList.Count - 1;
        }
        else
        {
            skinId -= 1;
        }

        SaveManager.Instance.SetDefaultSkinColor(skinId);
        skinAnimation.Skeleton.SetSkin(GameManager.Instance.defaultSkinNameList[skinId]);
        bodyColor.color = GameManager.Instance.humanColorList[skinId];


    }
}
