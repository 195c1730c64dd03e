// Stand-in for UnityEngine.AssetBundle: bundle files are not decoded, so no bundle is ever made and a bundle holds nothing.
using System;
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        // Real bundle data is not decoded: every input gives null, as Unity does for invalid data.
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return null; }

        public Object[] LoadAll() { return new Object[0]; }

        public Object[] LoadAll(Type type) { return new Object[0]; }

        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
