/*
 * Counts app sessions in PlayerPrefs: a resume after a pause of at least 60 seconds adds one, and
 * every write notifies OnSessionCountChanged. Unity does not call OnApplicationPause on this plain
 * class, so a caller must forward pause events to Instance.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public class SessionCounter
    {
        static SessionCounter instance;
        public static Action OnSessionCountChanged;
        DateTime pauseTime;
        /// <summary>
        /// Stays false until the first pause, so a resume with no recorded pauseTime never counts.
        /// </summary>
        bool started = false;

        public SessionCounter()
        {

        }

        public static SessionCounter Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SessionCounter();
                }
                return instance;
            }
        }

        public static int SessionCount
        {
            get
            {
                return PlayerPrefs.GetInt("AppSessionCount", 0);
            }
            set
            {
                // The event fires on every set, even when the value is unchanged.
                PlayerPrefs.SetInt("AppSessionCount", value);
                if (OnSessionCountChanged != null)
                    OnSessionCountChanged();
            }
        }

        public void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                pauseTime = DateTime.Now;
                started = true;
            }
            else
            {
                // A 60-second pause increments the count; a 59-second pause does nothing.
                if (started)
                    if ((DateTime.Now - pauseTime).TotalSeconds >= 60)
                    {
                        SessionCount++;
                    }
            }
        }
    }
}
