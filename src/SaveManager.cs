/*
 * Keeps one SaveState in memory for other scripts to read and change, and on every Save writes all
 * of it as an XML string under a single PlayerPrefs key. Awake sets Instance and loads, and falls
 * back to a fresh SaveState when nothing is stored. Instance and state stay unset until that Awake
 * runs. Each helper changes the state and saves at once, except GetFreeSkinPieceLastTime, which
 * only reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Keeps the player's saved state in PlayerPrefs as XML; loaded in Awake.
/// </summary>
public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance;

    /// <summary>
    /// Every save overwrites this one key.
    /// </summary>
    const string saveKey = "save";

    public SaveState state;

    private void Awake()
    {
        Instance = this;
        Load();
    }

    public void Save()
    {
        // XmlSerializer writes the public fields of SaveState, so a new public field is saved too.
        // A field missing from an older save keeps its initializer value when loaded.
        XmlSerializer serializer = new XmlSerializer(typeof(SaveState));
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, state);
            PlayerPrefs.SetString(saveKey, writer.ToString());
        }
        // Writes PlayerPrefs to disk now instead of when the application quits.
        PlayerPrefs.Save();
    }

    public void Load()
    {
        if (PlayerPrefs.HasKey(saveKey))
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SaveState));
            using (StringReader reader = new StringReader(PlayerPrefs.GetString(saveKey)))
            {
                // Throws if the stored string is not valid XML for SaveState.
                state = (SaveState)serializer.Deserialize(reader);
            }
        }
        else
        {
            state = new SaveState();
        }
    }

    /// <summary>
    /// Saves the chosen default colour and equips its default skin.
    /// </summary>
    public void SetDefaultSkinColor(int id)
    {
        state.defaultSkinId = id;
        // id indexes defaultSkinNameList, so it must lie within that list.
        state.equippedSkinName = GameManager.Instance.defaultSkinNameList[id];
        Save();
    }

    public DateTime GetFreeSkinPieceLastTime()
    {
        // Convert.ToInt64 of a null string gives 0, and FromBinary(0) gives DateTime.MinValue. So
        // before the first ad, the last time reads as the earliest possible date.
        return DateTime.FromBinary(Convert.ToInt64(state.freeSkinPieceLastTime));
    }

    public void WatchedFreeSkinPieceAd()
    {
        // ToBinary also records that the time is local. The value is stored as decimal text
        // because the field is a string.
        state.freeSkinPieceLastTime = DateTime.Now.ToBinary().ToString();
        Save();
    }

    public void AddTotalKillCount(int killCount)
    {
        // Zero kills skip the disk write.
        if (killCount == 0) return;
        state.totalKillCount += killCount;
        Save();
    }

    /// <summary>
    /// Saves a found piece and marks it in the skin's own gatchaSkinPieceArray.
    /// </summary>
    public void AddGotchaPieceToSkinStatus(string skinName, int pieceIndex)
    {
        // skinName must name a skin in gatchaSkinsList, and pieceIndex must fit that skin's piece
        // array.
        SkinController skin = GameManager.Instance.gatchaSkinsList.Find(x => x.skinName == skinName);
        skin.gatchaSkinPieceArray[pieceIndex] = true;

        GatchaSkinStatus status = state.gatchaSkinStatusList.Find(x => x.skinName == skinName);
        // A skin's first found piece creates its status with an array as long as the skin's own,
        // so later pieces index the same positions.
        if (status == null)
        {
            status = new GatchaSkinStatus { skinName = skinName, pieces = new bool[skin.gatchaSkinPieceArray.Length] };
            state.gatchaSkinStatusList.Add(status);
        }
        status.pieces[pieceIndex] = true;
        Save();
    }
}

/// <summary>
/// SaveManager serializes this whole class, so its public fields are the save format and their
/// initializers are the defaults for a new player.
/// </summary>
public class SaveState
{
    public bool facebookLiked;
    public bool twitterFollowed;
    public bool youtubeSubscribed;
    public bool instagramFollowed;
    public int socialButtonNextId;

    public int lastKill;
    public int lastScore;
    public int lastSurviveTime;
    public int lastMaxCombo;

    public int bestKill;
    public int bestScore;
    public int bestSurviveTime;
    public int bestMaxCombo;

    public int totalKillCount;

    // The first default skin until the colour selector picks another.
    public string equippedSkinName = "red";
    public int defaultSkinId;
    /// <summary>
    /// Null until WatchedFreeSkinPieceAd first sets it.
    /// </summary>
    public string freeSkinPieceLastTime;

    /// <summary>
    /// Holds one entry for each skin with at least one piece found.
    /// </summary>
    public List<GatchaSkinStatus> gatchaSkinStatusList = new List<GatchaSkinStatus>();
}

public class GatchaSkinStatus
{
    public string skinName;
    public bool[] pieces;
}
