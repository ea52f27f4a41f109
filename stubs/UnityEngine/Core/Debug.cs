// Stand-in for UnityEngine.Debug: messages go to Engine.Log and the console.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Write("Log", message);

        public static void LogWarning(object message) => Engine.Write("Warning", message);

        public static void LogError(object message) => Engine.Write("Error", message);
    }
}
