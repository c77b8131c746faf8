// Stand-in for Unity's engine part UnityEngine.Time (engine not available here), written for this project.
// Frames are 0.02 s of real time; timeScale scales deltaTime and time.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// maximumDeltaTime is stored but never applied here, so deltaTime is not capped by it as
        /// in Unity, where it limits each frame's deltaTime.
        /// </summary>
        static float _deltaTime, _unscaledDeltaTime;
        static bool inFixed;
        static float _fixedDeltaTime = 0.02f;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => inFixed ? _fixedDeltaTime : _deltaTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        /// <summary>
        /// Unity smooths this value over recent frames, but this stub returns the current deltaTime
        /// unchanged.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get => _fixedDeltaTime; set => _fixedDeltaTime = value; }
        public static float fixedUnscaledDeltaTime => _fixedDeltaTime;
        public static double timeAsDouble { get; private set; }
        public static float time => inFixed ? (float)fixedTimeAsDouble : (float)timeAsDouble;
        public static double fixedTimeAsDouble { get; private set; }
        public static float fixedTime => (float)fixedTimeAsDouble;
        public static double unscaledTimeAsDouble { get; private set; }
        public static float unscaledTime => (float)unscaledTimeAsDouble;
        public static double realtimeSinceStartupAsDouble => unscaledTimeAsDouble;
        /// <summary>
        /// Unity's realtimeSinceStartup follows the wall clock, but here it is the same sum of
        /// frame steps as unscaledTime.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledTimeAsDouble;
        public static float timeSinceLevelLoad => (float)(timeAsDouble - levelLoadTime);
        public static int frameCount => Engine.FrameCount;
        public static bool inFixedTimeStep => inFixed;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        internal static double levelLoadTime;

        internal static void BeginFrame(float realDt)
        {
            _unscaledDeltaTime = realDt;
            _deltaTime = realDt * timeScale;
            unscaledTimeAsDouble += realDt;
            timeAsDouble += _deltaTime;
        }
        internal static void BeginFixed(float dt) { inFixed = true; fixedTimeAsDouble += dt; }
        internal static void EndFixed() { inFixed = false; }

        internal static void Reset()
        {
            _deltaTime = _unscaledDeltaTime = 0f; inFixed = false; _fixedDeltaTime = 0.02f; timeScale = 1f;
            timeAsDouble = fixedTimeAsDouble = unscaledTimeAsDouble = levelLoadTime = 0;
        }
    }
}
