// Stand-in for Unity's UI (UnityEngine.UI), pointer events (UnityEngine.EventSystems) and
// VideoPlayer (UnityEngine.Video): the state the game reads and writes, nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    /// <summary>
    /// Has no onClick event here, so a press can't be raised through it; in Unity a Button raises
    /// onClick when clicked.
    /// </summary>
    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.Video
{
    /// <summary>Advances one frame per engine frame while playing, and loops at frameCount.</summary>
    public class VideoPlayer : Behaviour, IFrameTicked
    {
        public bool isLooping;
        public long frame;
        public ulong frameCount = 180;
        bool playing;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; frame = 0; }

        void IFrameTicked.Tick(float deltaTime)
        {
            if (!playing || !enabled) return;
            frame++;
            if (frame >= (long)frameCount)
            {
                frame = 0;
                playing = isLooping;
            }
        }
    }
}
