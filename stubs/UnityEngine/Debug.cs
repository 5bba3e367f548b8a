// Stand-in for UnityEngine.Debug (Unity is not on this machine): prints to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object _message) { Console.WriteLine(_message); }
        public static void LogWarning(object _message) { Console.WriteLine("Warning: " + _message); }
        public static void LogError(object _message) { Console.WriteLine("Error: " + _message); }
        public static void LogError(object _message, object _context) { LogError(_message); }
        public static void Assert(bool _condition) { if (!_condition) LogError("Assertion failed"); }
    }
}
