// Stand-in for the ad service of the transport layer (DalraVo.TransportLayer): rewarded videos are
// ready only once the host or a test loads one; showing one ends a few seconds of game time later
// and reports the reward. No ad network is reached.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public enum AnalyticPlatform
    {
        Facebook,
        Firebase,
        GameAnalytics
    }

    public class TransportLayer
    {
        public static readonly AdManager AdManager = new AdManager();
        public static readonly MoPubAdManagerConfig MoPubAdManagerConfig = new MoPubAdManagerConfig();
    }

    public class AdUnit
    {
        public string id;
    }

    public class MoPubAdManagerConfig
    {
        public AdUnit[] RewardedAdUnits = { new AdUnit { id = "rewarded-video" } };
    }

    public class AdManager
    {
        /// <summary>Game seconds a video plays before its reward is reported.</summary>
        public float videoDuration = 3f;
        readonly HashSet<string> readyVideos = new HashSet<string>();
        AdPlayer player;

        /// <summary>Reports the ad unit whose video was watched to its end.</summary>
        public event Action<string> RewardedVideoCompleted;

        /// <summary>The host's part: a video has loaded for this ad unit.</summary>
        public void LoadRewardedVideo(string adUnitId) { readyVideos.Add(adUnitId); }

        public bool HasRewardedVideo(string adUnitId) { return readyVideos.Contains(adUnitId); }

        public void ShowRewardedVideo(string adUnitId)
        {
            if (!readyVideos.Remove(adUnitId)) return;
            if (player == null) player = new GameObject("AdPlayer").AddComponent<AdPlayer>();
            player.StartCoroutine(Play(adUnitId));
        }

        IEnumerator Play(string adUnitId)
        {
            Debug.Log("Ad: rewarded video " + adUnitId + " playing");
            yield return new WaitForSeconds(videoDuration);
            if (RewardedVideoCompleted != null) RewardedVideoCompleted(adUnitId);
        }

        class AdPlayer : MonoBehaviour { }
    }
}
