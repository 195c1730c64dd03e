// Stand-in for UnityEngine.AssetBundle: an in-memory list of named objects.
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<KeyValuePair<byte[], AssetBundle>> _byData = new List<KeyValuePair<byte[], AssetBundle>>();
        private readonly List<Object> _objects;

        public AssetBundle(params Object[] objects) { _objects = new List<Object>(objects ?? new Object[0]); }

        // Makes CreateFromMemoryImmediate return this bundle for bytes equal to data (e.g. a bundle file's contents).
        public static void Register(byte[] data, AssetBundle bundle) { _byData.Add(new KeyValuePair<byte[], AssetBundle>(data, bundle)); }

        // Real bundle files are not decoded: unknown data gives null, as Unity does for invalid data.
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            if (binary == null) return null;
            return _byData.LastOrDefault(e => e.Key.SequenceEqual(binary)).Value;
        }

        public Object[] LoadAll() { return _objects.ToArray(); }

        public Object[] LoadAll(Type type) { return _objects.Where(type.IsInstanceOfType).ToArray(); }

        public Object Load(string name) { return _objects.FirstOrDefault(o => o.name == name); }

        public Object Load(string name, Type type) { return _objects.FirstOrDefault(o => o.name == name && type.IsInstanceOfType(o)); }

        public bool Contains(string name) { return _objects.Any(o => o.name == name); }

        // unloadAllLoadedObjects also destroys the objects handed out.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in _objects) Destroy(o);
            _objects.Clear();
        }
    }
}
