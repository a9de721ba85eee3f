/*
 * Represents a named entity that keeps two growing sets: the entities subordinate to it and its
 * attribute keys. Both lists stay null until the first matching Create call, and each Create call
 * ignores an entry already present.
 */
using System.Collections.Generic;

namespace DRAROVO.AI.RuleEngine
{
    public class EntityInfo
    {
        public string Id = "";
        public string Name = "";
        public List<EntityInfo> Hypotaxis = null;           //从属
        public List<string> Attributes = null;              //属性

        public EntityInfo(string n)
        {
            this.Name = n;
        }

        public void CreateHypotaxis(EntityInfo ex)
        {
            if (Hypotaxis == null) Hypotaxis = new List<EntityInfo>();
            // Duplicates are detected by Name alone, so a different EntityInfo object with the
            // same name is not added.
            if (Hypotaxis.Exists(delegate(EntityInfo p) { return p.Name == ex.Name; })) return;
            Hypotaxis.Add(ex);
        }

        public void CreateAttribute(string predicate, string ability)
        {
            if (Attributes == null) Attributes = new List<string>();
            // The key "^predicate^ability" has the same shape as FactInfo.Right and
            // RuleInfo.Right, so it can be compared with those strings directly.
            string key = KCommon.SplitString + predicate + KCommon.SplitString + ability;
            if (Attributes.Exists(delegate(string a) { return a == key; })) return;
            Attributes.Add(key);
        }
    }
}
