// Stand-in for the game's own server: the spec tables, read from the plain data files in data/
// (one file a table, named after the spec_* command that serves it; rows use the column names
// that the client's PacketData*Item classes read).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Specs
    {
        private readonly Dictionary<string, JToken> _tables = new Dictionary<string, JToken>();

        public Specs(string dataDir)
        {
            foreach (string file in Directory.GetFiles(dataDir, "*.json"))
                _tables[Path.GetFileNameWithoutExtension(file)] = JToken.Parse(File.ReadAllText(file));
        }

        /// <summary>A fresh copy of a table, so replies never share tokens with the specs.</summary>
        public JToken Table(string name)
        {
            JToken t;
            if (!_tables.TryGetValue(name, out t)) throw new KeyNotFoundException("no data file for " + name);
            return t.DeepClone();
        }

        public JArray Rows(string name) { return (JArray)_tables[name]; }

        /// <summary>
        /// The server's version reply (data/versions.json), which a test may change, e.g. to a
        /// newer "version" than the client's.
        /// </summary>
        public JObject Versions { get { return (JObject)_tables["versions"]; } }

        public JObject Row(string name, string key, int value)
        {
            return Rows(name).OfType<JObject>().FirstOrDefault(r => (int)r[key] == value);
        }

        public JObject Card(int idx) { return Row("spec_card", "Idx", idx); }
        public JObject Stage(int idx) { return Row("spec_stage", "Idx", idx); }

        public string Option(string id)
        {
            JObject row = Rows("spec_option").OfType<JObject>().FirstOrDefault(r => (string)r["option_id"] == id);
            if (row == null) throw new KeyNotFoundException("no option " + id);
            return (string)row["option_value"];
        }

        public int OptionInt(string id) { return int.Parse(Option(id), System.Globalization.CultureInfo.InvariantCulture); }

        /// <summary>The spec_level row for a level, or the last row past the table's end.</summary>
        public JObject Level(int level)
        {
            JArray rows = Rows("spec_level");
            return rows.OfType<JObject>().FirstOrDefault(r => (int)r["Level"] == level) ?? (JObject)rows.Last;
        }

        public int MaxLevel { get { return Rows("spec_level").Max(r => (int)r["Level"]); } }

        public IEnumerable<JObject> ShopItems()
        {
            foreach (JProperty p in ((JObject)_tables["spec_shop"]).Properties())
                if (p.Value is JArray)
                    foreach (JObject row in (JArray)p.Value) yield return row;
        }
    }
}
