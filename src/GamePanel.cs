/*
 * Drives the round's on-screen feedback with tweens. Each indicator text is given its value, made
 * transparent and active, then faded in, held and faded out by ShowText; the water icon runs the
 * same steps but deactivates itself at the end. Each indicator keeps its running sequence in a
 * field, so a new call kills the old one and starts again from zero alpha instead of stacking
 * fades. The dash glow is one looping fade that runs until StopDashButtonGlow kills it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-round screen: combo, score, kill and level-up indicators that fade in and out, the dash
/// button's glow and the water icon.
/// </summary>
public class GamePanel : Panel
{
    public Text comboCountText;
    public Text gainedScoreText;
    public Text killText;
    public Text crateBonusScoreText;
    public Text levelUpText;
    public Image dashButtonGlowImage;
    public Image waterIconImage;

    public string killString = "KILL!";
    public string kingKillString = "KING KILL!";
    public string attackString = "BITE!";
    public string levelUpString = "LEVEL UP!";

    /// <summary>
    /// Seconds. With the defaults an indicator takes 0.15 + 0.7 + 0.15 = 1 second from appearing to
    /// fully faded.
    /// </summary>
    public float indicatorFadeDuration = 0.15f;
    public float indicatorShowDuration = 0.7f;

    Tweener dashButtonGlowTween;
    Sequence comboSequence, gainedScoreSequence, killSequence, crateBonusSequence, levelUpSequence, waterIconSequence;

    /// <summary>
    /// Called every frame while a dash is affordable; the glow starts only once.
    /// </summary>
    public void StartDashButtonGlow()
    {
        // This guard only works because StopDashButtonGlow sets the field back to null; otherwise
        // no later glow could start.
        if (dashButtonGlowTween != null) return;

        dashButtonGlowImage.gameObject.SetActive(true);
        Color color = dashButtonGlowImage.color;
        color.a = 0f;
        dashButtonGlowImage.color = color;
        // With -1 loops and Yoyo, the glow fades to full in 0.5 s, back to zero in 0.5 s, and
        // repeats until killed.
        dashButtonGlowTween = dashButtonGlowImage.DOFade(1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    public void StopDashButtonGlow()
    {
        if (dashButtonGlowTween != null)
        {
            dashButtonGlowTween.Kill();
            dashButtonGlowTween = null;
        }
        // Deactivates the glow even when no glow was running.
        dashButtonGlowImage.gameObject.SetActive(false);
    }

    public void PlayWaterIconAnimation()
    {
        // Killing the old sequence first stops its OnComplete from hiding the icon during the new
        // showing.
        if (waterIconSequence != null) waterIconSequence.Kill();
        Color color = waterIconImage.color;
        color.a = 0f;
        waterIconImage.color = color;
        waterIconImage.gameObject.SetActive(true);
        waterIconSequence = DOTween.Sequence()
            .Append(waterIconImage.DOFade(1f, indicatorFadeDuration))
            .AppendInterval(indicatorShowDuration)
            .Append(waterIconImage.DOFade(0f, indicatorFadeDuration))
            .OnComplete(() => waterIconImage.gameObject.SetActive(false));
    }

    public void PlayLevelUpAnimations()
    {
        levelUpSequence = ShowText(levelUpText, levelUpString, levelUpSequence);
    }

    public void PlayComboAnimations()
    {
        // Shows the text that comboCountText already holds, so the count must be set before this
        // call.
        comboSequence = ShowText(comboCountText, comboCountText.text, comboSequence);
    }

    /// <summary>
    /// Shows the gained score, and a kill (or king-kill) text for a kill or an attack text for a
    /// hit.
    /// </summary>
    public void IndicatorsAnimStarter(int killCount, int gainedScore, bool isKilledKing, bool hasAttackText)
    {
        // A gainedScore of 25 shows "+25". A score of 0 still shows "+0".
        gainedScoreSequence = ShowText(gainedScoreText, "+" + gainedScore, gainedScoreSequence);

        // A kill wins over an attack. Both share killText and killSequence, so a newer one
        // replaces one that is still showing. With no kill and no attack, killText is left as it
        // is.
        if (killCount > 0)
        {
            killSequence = ShowText(killText, isKilledKing ? kingKillString : killString, killSequence);
        }
        else if (hasAttackText)
        {
            killSequence = ShowText(killText, attackString, killSequence);
        }
    }

    public void CrateBonusScoreAnim(int score)
    {
        crateBonusSequence = ShowText(crateBonusScoreText, "+" + score, crateBonusSequence);
    }

    Sequence ShowText(Text text, string value, Sequence running)
    {
        // Stopping the old sequence before alpha is reset keeps its fades from fighting the new
        // one.
        if (running != null) running.Kill();

        text.text = value;
        Color color = text.color;
        color.a = 0f;
        text.color = color;
        text.gameObject.SetActive(true);

        // Afterwards the text stays active at zero alpha, unlike the water icon, which is
        // deactivated.
        return DOTween.Sequence()
            .Append(text.DOFade(1f, indicatorFadeDuration))
            .AppendInterval(indicatorShowDuration)
            .Append(text.DOFade(0f, indicatorFadeDuration));
    }
}
