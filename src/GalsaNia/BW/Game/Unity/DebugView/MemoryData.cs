/*
 * Gathers statistics on every loaded Unity object, sorted into MemoryDataType buckets, for an
 * on-screen debug panel and a log file. RefreshData counts objects per bucket and builds a text
 * table, which Print shows through immediate-mode GUI along with the change since the previous
 * sample. DumpData also asks the profiler for each object's runtime size, totals the sizes per
 * bucket and writes a sorted report to a timestamped file in a folder chosen per platform. Both
 * methods classify objects through the same GetType chain, and Print's buttons call them with the
 * scene name "default".
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GalsaNia.BW.Game.Unity.DebugView
{
    public class MemoryData
    {
        /// <summary>
        /// Holds the table text that RefreshData builds and Print displays; it stays empty until
        /// the first sample is taken.
        /// </summary>
        private string dataString = string.Empty;
        public MemoryData()
        {
            OldTypeCount = new SortedDictionary<MemoryDataType, int>();
            TypeCount = new SortedDictionary<MemoryDataType, int>();
            TypeMemory = new SortedDictionary<MemoryDataType, long>();

        }


        public string Scene { get; set; }
        public int Total { get; set; }
        public long TotalMem { get; set; }
        public SortedDictionary<MemoryDataType, int> OldTypeCount { get; set; }
        public SortedDictionary<MemoryDataType, int> TypeCount { get; set; }
        public SortedDictionary<MemoryDataType, long> TypeMemory { get; set; }

        /// <summary>
        /// Clears TypeCount in place, so a RefreshData that follows has no earlier counts to diff
        /// against; OldTypeCount and the displayed text are left untouched.
        /// </summary>
        public void Clear()
        {
            Scene = string.Empty;
            Total = 0;
            TotalMem = 0;
            TypeCount.Clear();
            TypeMemory.Clear();
        }

        public void RefreshData(string sceneName)
        {
            Debug.Log("refresh!");
            Scene = sceneName;
            var all = Resources.FindObjectsOfTypeAll(typeof(Object));
            Total = all.Length;
            // Keeps the previous dictionary by reference as the baseline and starts a fresh one
            // instead of clearing it, so the old counts survive for the diff below.
            OldTypeCount = TypeCount;
            TypeCount = new SortedDictionary<MemoryDataType, int>();
            foreach (var o in all)
            {
                var type = GetType(o);
                if (!TypeCount.ContainsKey(type))
                {
                    TypeCount.Add(type, 0);
                }
                TypeCount[type] = TypeCount[type] + 1;
            }

            dataString = string.Empty;
            foreach (var kv in TypeCount)
            {
                // Each row is the count padded to four digits, a tab, then the type; for example,
                // 12 meshes give "0012\tMesh".
                dataString += kv.Value.ToString("0000") + "\t" + kv.Key.ToString();

                // A delta column is added only for types that were in the previous sample and
                // whose count changed; 12 now against 9 before appends "\t3". Types that are new
                // since then show no delta.
                if (OldTypeCount.ContainsKey(kv.Key) && kv.Value - OldTypeCount[kv.Key] != 0)
                {
                    dataString += "\t" + (kv.Value - OldTypeCount[kv.Key]);
                }
                dataString += "\n";
            }

        }

        /// <summary>
        /// Unlike RefreshData, this resets TypeCount in place and leaves OldTypeCount and the table
        /// text alone, so the next RefreshData diffs against these dump counts.
        /// </summary>
        public void DumpData(string sceneName)
        {
            Scene = sceneName;
            TypeCount.Clear();
            TypeMemory.Clear();
            var all = Resources.FindObjectsOfTypeAll(typeof(Object));
            var memoryDataSets = new SortedDictionary<MemoryDataType, List<MemoryDataSet>>();
            Total = 0;
            TotalMem = 0;

            foreach (var o in all)
            {
                var mds = new MemoryDataSet();
                mds.Type = GetType(o);
                mds.Name = o.name;
                mds.Id = o.GetInstanceID();
                mds.TypeName = o.GetType().FullName;
                // The profiler returns a size in bytes as an int, and the sizes are summed into
                // long totals.
                mds.Size = Profiler.GetRuntimeMemorySize(o);

                // All three per-type collections gain a key on the first object of a type, so
                // TypeCount and TypeMemory always share the same keys here.
                if (!memoryDataSets.ContainsKey(mds.Type))
                {
                    memoryDataSets.Add(mds.Type, new List<MemoryDataSet>());
                    TypeMemory.Add(mds.Type, 0);
                    TypeCount.Add(mds.Type, 0);
                }
                memoryDataSets[mds.Type].Add(mds);

                TypeMemory[mds.Type] += mds.Size;
                TypeCount[mds.Type]++;

                Total++;
                TotalMem += mds.Size;
            }

            var createText = File.CreateText(GetFilename(sceneName));

            createText.WriteLine(sceneName);
            createText.WriteLine("--");
            createText.WriteLine();
            // The report lists the scene, a separator and the grand total, then one line per type
            // giving size, share of all memory, count and type name, in enum declaration order
            // because the dictionaries are sorted by MemoryDataType.
            createText.WriteLine(GetMemString(TotalMem) + "\t" + Total + "\t Total");

            foreach (var kv in TypeMemory)
            {
                createText.WriteLine(GetMemString(kv.Value) + "\t" + GetPercentString(kv.Value, TotalMem) + "\t" + TypeCount[kv.Key] + "\t" + kv.Key);
            }
            createText.WriteLine();
            createText.WriteLine("MonoUsedSize:\t" + GetMemString(Profiler.GetMonoUsedSize()));
            createText.WriteLine("MonoHeapSize:\t" + GetMemString(Profiler.GetMonoHeapSize()));
            createText.WriteLine();

            foreach (var kv in memoryDataSets)
            {
                createText.WriteLine("#### " + kv.Key.ToString() + " ####");
                // Sorting uses MemoryDataSet.CompareTo, so the largest objects come first; the
                // percentages in this section are shares of the type's own total.
                kv.Value.Sort();
                var each = TypeMemory[kv.Key];
                foreach (var mds in kv.Value)
                {
                    createText.WriteLine(GetMemString(mds.Size) + "\t" + GetPercentString(mds.Size, each) + "\t" + mds.TypeName + "\t" + ((string.IsNullOrEmpty(mds.Name) ? "-" : mds.Name)));
                }
                createText.WriteLine();
            }

            createText.Close();

            Debug.Log("Dump created!");
        }

        /// <summary>
        /// The first match wins, so RenderTexture is tested before Texture and MonoBehaviour before
        /// Component, and the "AudioManager" name check comes before every type check. No branch
        /// returns Font, so that bucket stays empty.
        /// </summary>
        private MemoryDataType GetType(Object obj)
        {
            if (obj.name == "AudioManager")
            {
                return MemoryDataType.AudioManager;
            }
            else if (IsType<Mesh>(obj))
            {
                return MemoryDataType.Mesh;
            }
            else if (IsType<RenderTexture>(obj))
            {
                return MemoryDataType.RenderTexture;
            }
            else if (IsType<Texture>(obj))
            {
                return MemoryDataType.Texture;
            }
            else if (IsType<AudioClip>(obj))
            {
                return MemoryDataType.Audio;
            }
            else if (IsType<AnimationClip>(obj))
            {
                return MemoryDataType.Animation;
            }
            else if (IsType<Material>(obj))
            {
                return MemoryDataType.Materials;
            }
            else if (IsType<Shader>(obj))
            {
                return MemoryDataType.Shader;
            }
            else if (IsType<MonoBehaviour>(obj))
            {
                return MemoryDataType.Script;
            }
            else if (IsType<AssetBundle>(obj))
            {
                return MemoryDataType.AssetBundle;
            }
            else if (IsType<GameObject>(obj))
            {
                return MemoryDataType.GameObject;
            }
            else if (IsType<ScriptableObject>(obj))
            {
                return MemoryDataType.ScriptableObject;
            }
            else if (IsType<Component>(obj))
            {
                return MemoryDataType.Components;
            }
            return MemoryDataType.Other;
        }

        /// <summary>
        /// True for T itself and for any type derived from it.
        /// </summary>
        private bool IsType<T>(Object obj)
        {
            return (obj is T || obj.GetType().IsSubclassOf(typeof(T)));
        }

        /// <summary>
        /// Uses GUILayout, so it must run during an OnGUI pass; each button runs its action at once
        /// inside that pass, with the fixed scene name "default".
        /// </summary>
        internal void Print()
        {
            GUILayout.Label("Scene: " + Scene);
            GUILayout.Label("Total: " + Total);
            GUILayout.Label(dataString);
            if (GUILayout.Button("Sample"))
            {
                RefreshData("default");
            }
            if (GUILayout.Button("Dump"))
            {
                DumpData("default");
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a type that had no objects in the last DumpData, because
        /// only DumpData fills TypeMemory and only with the types it meets.
        /// </summary>
        public string GetMemString(MemoryDataType type)
        {
            return GetMemString(TypeMemory[type]);
        }

        internal string GetPercentString(MemoryDataType type)
        {
            return GetPercentString(TypeMemory[type], TotalMem);
        }
        /// <summary>
        /// Picks the unit from byte thresholds: 500 gives "500 b", 2048 gives "2.000 kb" and
        /// 3145728 gives "3.000 mb".
        /// </summary>
        string GetMemString(long value)
        {
            if (value < 1024)
            {
                return value + " b";
            }
            else if (value < 1048576)
            {
                return ((double)value / 1024).ToString(".000") + " kb";
            }
            else
            {
                return ((double)value / 1048576).ToString(".000") + " mb";
            }
        }

        /// <summary>
        /// Gives value as a percentage of max, so 256 of 1024 gives "25.00%"; because the division
        /// is done in doubles, a zero max yields NaN or Infinity text instead of an exception.
        /// </summary>
        string GetPercentString(double value, double max)
        {
            return ((value / max) * 100.0).ToString("0.00") + "%";
        }

        string GetFilename(string scene)
        {

            DateTime now = DateTime.Now;
            // Joins the local time parts with hyphens, each at least two digits wide, so the file
            // names sort in time order.
            var createdString = now.Year.ToString("00") + "-" + now.Month.ToString("00") + "-" + now.Day.ToString("00") + "-" + now.Hour.ToString("00") + "-" + now.Minute.ToString("00") + "-" + now.Second.ToString("00");
            // On Xbox 360 the scene suffix is left out; elsewhere every "scenes_" in the name is
            // removed.
            if (!string.IsNullOrEmpty(scene) && Application.platform != RuntimePlatform.XBOX360)
            {
                createdString += " " + scene.Replace("scenes_", string.Empty);
            }
            createdString += ".log";
            return Path.Combine(GetDumpPath(), createdString);
        }

        /// <summary>
        /// Picks a folder per platform: two levels above the data path on PS3, persistent data on
        /// mobile, and a folder under the user's Personal directory otherwise. Only that last
        /// branch creates the folder when it is missing.
        /// </summary>
        public static string GetDumpPath()
        {
            var dumpPath = string.Empty;
            if (Application.platform == RuntimePlatform.XBOX360)
            {
                dumpPath = Application.dataPath;
            }
            else if (Application.platform == RuntimePlatform.PS3)
            {
                dumpPath = Application.dataPath;
                dumpPath = Path.Combine(dumpPath, "..");
                dumpPath = Path.Combine(dumpPath, "..");
            }
            else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                dumpPath = Application.persistentDataPath;
            }
            else
            {
                dumpPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                dumpPath = Path.Combine(dumpPath, "ZOOM");
                dumpPath = Path.Combine(dumpPath, "memdump");
                if (!Directory.Exists(dumpPath))
                {
                    Directory.CreateDirectory(dumpPath);
                }
            }
            return dumpPath;
        }

        internal string GetTotalMemString()
        {
            return GetMemString(TotalMem);
        }
    }

    /// <summary>
    /// Holds one object's entry in a dump; CompareTo compares the other entry to this one, so
    /// sorting orders by descending Size, then descending Name.
    /// </summary>
    class MemoryDataSet : IComparable
    {
        #region IComparable implementation
        public int CompareTo(object obj)
        {
            var data = obj as MemoryDataSet;
            if (data != null)
            {
                var result = data.Size.CompareTo(Size);
                if (result == 0)
                {
                    result = data.Name.CompareTo(Name);
                }
                return result;
            }
            // An argument that is not a MemoryDataSet falls back to comparing hash codes; a null
            // argument throws.
            return obj.GetHashCode().CompareTo(GetHashCode());
        }
        #endregion
        public MemoryDataType Type { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }
        public int Id { get; set; }
        public int Size { get; set; }
    }
}
