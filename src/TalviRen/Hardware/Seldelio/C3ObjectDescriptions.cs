/*
 * Looks up readable names for drive objects, keyed by index and subindex, from a tab-separated
 * table embedded in the assembly. The table is parsed once, on the first call to Get, into a
 * shared dictionary. A load failure is stored rather than thrown, so every later lookup returns
 * the error text. For a nonzero subindex, the name stored for the same index at subindex 0 goes in
 * front.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TalviRen.Hardware.Seldelio
{
    public static class C3ObjectDescriptions
    {
        /// <summary>
        /// Null until the first load. It is assigned before parsing starts, so a failed load is
        /// never retried and may keep only the rows read before the failure.
        /// </summary>
        static Dictionary<C3ObjectId, string> _idToDescription = null;
        static Exception LoadError = null;

        static public string Get(C3ObjectId objectId)
        {
            LoadDescriptions();
            if (LoadError != null)
            {
                return "Error loading Compax3 descriptions: " + LoadError.Message;
            }
            else if ( ! _idToDescription.ContainsKey(objectId))
            {
                return string.Format("Index {0}.{1} not found", objectId.Index, objectId.Subindex);
            }
            else
            {
                string prefix = "";
                // Example: for 100.3, when 100.0 is present, the result is its name, a dot, then
                // the child name. Without a parent entry, the child name stands alone.
                if (objectId.Subindex != 0)
                {
                    var parentObjectId = new C3ObjectId(objectId.Index, 0);
                    if (_idToDescription.ContainsKey(parentObjectId))
                    {
                        prefix = _idToDescription[parentObjectId] + ".";
                    }
                }
                return prefix + _idToDescription[objectId];
            }
        }

        static public string Get(int index, int subindex)
        {
            // In the default unchecked context the casts keep only the low bits, so a subindex of
            // 300 becomes 44.
            var objectId = new C3ObjectId((ushort) index, (byte) subindex);
            return Get(objectId);
        }

        static void LoadDescriptions()
        {
            if (_idToDescription != null)
                return;
            _idToDescription = new Dictionary<C3ObjectId, string>();
            try
            {
                using (Stream stream = Assembly.GetExecutingAssembly().
                    GetManifestResourceStream("TalviRen.Hardware.Seldelio.C3_OBJECT_DIRECTORY_DB.txt"))
                {
                    StreamReader reader = new StreamReader(stream);
                    string line;
                    while ((line = reader.ReadLine()) != null) {
                        if (line.Trim().Length == 0)
                            continue;
                        if (line.Trim().StartsWith("#"))
                            continue;
                        // Columns are tab-separated: 0 is the index and 1 the subindex, both
                        // parsed as decimal, 7 is the name and 11 the units. A short line or a bad
                        // number throws and ends the whole load.
                        var tokens = line.Split('\t');
                        var index = ushort.Parse(tokens[0]);
                        var subindex = byte.Parse(tokens[1]);
                        var friendlyName = tokens[7];
                        var units = tokens[11].Trim();
                        var objId = new C3ObjectId(index, subindex);
                        // A later line with the same id replaces the earlier entry. Non-empty
                        // units are appended in parentheses.
                        _idToDescription[objId] = friendlyName;
                        if (units.Length > 0)
                        {
                            _idToDescription[objId] += " (" + units + ")";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadError = ex;
            }
        }
    }
}
