// Stand-in for the Unity engine (UnityEngine.ParticleSystem, its modules and MinMaxCurve, ParticleSystemRenderer): settings are kept; no particles.
namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        MinMaxCurve rate = 10f, lifetime = 5f, speed = 5f;
        Vector3 shapeScale = Vector3.one;
        public bool isPlaying { get; private set; } = true;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        // The modules are handles: their setters write back to the system, as in Unity.
        public struct EmissionModule
        {
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem s) { this.s = s; }
            public MinMaxCurve rateOverTime { get => s.rate; set => s.rate = value; }
        }

        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem s) { this.s = s; }
            public MinMaxCurve startLifetime { get => s.lifetime; set => s.lifetime = value; }
            public MinMaxCurve startSpeed { get => s.speed; set => s.speed = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem s;
            internal ShapeModule(ParticleSystem s) { this.s = s; }
            public Vector3 scale { get => s.shapeScale; set => s.shapeScale = value; }
        }

        /// <summary>
        /// Only a constant value exists here, whereas Unity's MinMaxCurve also has curve and
        /// random-between modes, chosen by its mode property.
        /// </summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }
}
