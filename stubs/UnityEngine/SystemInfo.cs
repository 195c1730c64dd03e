// Stand-in for UnityEngine.SystemInfo, Caching and Profiler: fixed device facts and .NET memory figures.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static int graphicsMemorySize { get { return 512; } }
        public static int systemMemorySize { get { return 2048; } }
        public static string deviceModel { get { return "dotnet"; } }
        public static string deviceUniqueIdentifier { get { return "00000000-0000-0000-0000-000000000000"; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
    }

    public static class Profiler
    {
        public static uint GetMonoHeapSize() { return (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes); }
        public static uint GetMonoUsedSize() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }
        public static int GetRuntimeMemorySize(Object o) { return 0; }
    }
}
