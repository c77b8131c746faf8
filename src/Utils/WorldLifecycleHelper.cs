namespace Fennolix.Utils
{
    /// <summary>
    /// Tells world objects whether the world is running or being torn down, so views disabled
    /// by a save and exit do not report themselves as caught or picked.
    /// </summary>
    public static class WorldLifecycleHelper
    {
        public enum LifecycleState
        {
            Run,
            Stop
        }

        public static LifecycleState CurrentState = LifecycleState.Run;
    }
}
