// Stand-in for UnityEngine.Debug (UnityEngine.CoreModule): the console log; draw calls draw nothing here.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.log?.WriteLine(message);
        }

        /// <summary>
        /// Unity keeps the level apart; here only this prefix marks it.
        /// </summary>
        public static void LogWarning(object message)
        {
            Engine.log?.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Engine.log?.WriteLine("Error: " + message);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }
}
