// Stand-in for Unity's rendering components. Nothing is drawn: Renderer.isVisible is a flag the host
// or a test sets (true by default); particle systems play on enable and report when they stop.
namespace UnityEngine
{
    public class Sprite : Object { }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Renderer : Component
    {
        /// <summary>Whether a camera sees it; set by the host or a test.</summary>
        public bool isVisible = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time = 0.5f;
        public Gradient colorGradient = new Gradient();
        public void Clear() { }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class ParticleSystem : Component, IFrameTicked
    {
        Color startColorValue = Color.white;
        MinMaxCurve startSizeValue = new MinMaxCurve(1f);
        float durationValue = 1f;
        float shapeRadius = 1f;
        float elapsed;
        bool playing;

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public Color startColor { get { return system.startColorValue; } set { system.startColorValue = value; } }
            public MinMaxCurve startSize { get { return system.startSizeValue; } set { system.startSizeValue = value; } }
            public float duration { get { return system.durationValue; } set { system.durationValue = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public float radius { get { return system.shapeRadius; } set { system.shapeRadius = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public void Play() { playing = true; elapsed = 0f; }

        /// <summary>
        /// Plays on every activation, while Unity plays on enable only when playOnAwake is set.
        /// </summary>
        internal override void OnActivated() { Play(); }
        internal override void OnDeactivated() { playing = false; }

        void IFrameTicked.Tick(float deltaTime)
        {
            if (!playing) return;
            elapsed += deltaTime;
            // The system stops after one duration and always sends OnParticleSystemStopped. In
            // Unity a looping system, the default, keeps playing, and the message is sent only
            // when main.stopAction is Callback.
            if (elapsed >= durationValue)
            {
                playing = false;
                Engine.Send(gameObject, "OnParticleSystemStopped", null);
            }
        }
    }
}
