// Stand-in for the Spine runtime (Spine, Spine.Unity), the renderer part: a skeleton that keeps
// its skin name and colour, and an animation state that keeps one entry per track. Nothing is
// drawn or animated.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string Name { get; private set; }
        public Animation(string name) { Name = name; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
    }

    public class ExposedList<T>
    {
        public T[] Items = new T[4];
    }

    public class AnimationState
    {
        public ExposedList<TrackEntry> Tracks { get; } = new ExposedList<TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (trackIndex >= Tracks.Items.Length) Array.Resize(ref Tracks.Items, trackIndex + 1);
            TrackEntry entry = new TrackEntry { Animation = new Animation(animationName) };
            Tracks.Items[trackIndex] = entry;
            return entry;
        }

        public void ClearTracks() { Array.Clear(Tracks.Items, 0, Tracks.Items.Length); }
    }

    public class Slot { }

    public class Skeleton
    {
        Color color = Color.white;

        public string SkinName { get; private set; }

        public void SetSkin(string skinName) { SkinName = skinName; }
        public void SetToSetupPose() { }
        public void SetSlotsToSetupPose() { }
        public void SetColor(Color c) { color = c; }
        public Color GetColor() { return color; }
    }
}

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineEvent : Attribute
    {
        public SpineEvent(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false) { }
    }

    /// <summary>The skeleton exists on first access, as it does once Spine has loaded the data.</summary>
    public class SkeletonAnimation : Behaviour
    {
        Skeleton skeleton;
        AnimationState animationState;

        public float timeScale = 1f;
        public Skeleton Skeleton { get { return skeleton ?? (skeleton = new Skeleton()); } }
        public AnimationState state { get { return animationState ?? (animationState = new AnimationState()); } }
    }

    public class SkeletonGraphic : Behaviour
    {
        Skeleton skeleton;
        AnimationState animationState;

        public Skeleton Skeleton { get { return skeleton ?? (skeleton = new Skeleton()); } }
        public AnimationState AnimationState { get { return animationState ?? (animationState = new AnimationState()); } }
    }
}
