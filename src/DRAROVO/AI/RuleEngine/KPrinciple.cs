/*
 * Loads a list of principles from JSON and indexes them by Name, so that Find can return the entry
 * for a name. When several entries share a name, the first one in the list is the one indexed.
 * Find returns null for a name that is not indexed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

using Newtonsoft.Json;

namespace DRAROVO.AI.RuleEngine
{
    [Serializable]
    public class PrincipleInfo
    {
        public string Id = "";
        public string Root = "";
        public string Name = "";
        public string Alias = "";
        public string Description = "";
    }

    public static class XPrinciple
    {
        private static List<PrincipleInfo> Items = new List<PrincipleInfo>();
        private static Hashtable hashName = new Hashtable();

        public static void Initialize(string filename)
        {
            try
            {
                Items = JsonConvert.DeserializeObject<List<PrincipleInfo>>(DocumentHelper.Load(filename));
                // Hashing must run after Items is replaced, or Find cannot see the loaded entries.
                Hashing();
            }
            catch (Exception e)
            {
                throw new Exception("XPrinciple.Initialize:" + e.Message);
            }
        }

        private static void Save(string filename)
        {
            try
            {
                // Serializes all Items, passes the JSON through JsonFormater.Execute, and writes
                // the result as UTF-8, replacing the file.
                System.IO.File.WriteAllText(filename, JsonFormater.Execute(JsonConvert.SerializeObject(Items)), Encoding.UTF8);
            }
            catch (Exception e)
            {
                throw new Exception("XPrinciple.Save:" + e.Message);
            }
        }

        private static void Hashing()
        {
            foreach (PrincipleInfo p in Items)
            {
                // Skipping names already present keeps Hashtable.Add from throwing on duplicates.
                if (hashName[p.Name] == null)
                {
                    hashName.Add(p.Name, p);
                }
            }
        }

        public static PrincipleInfo Find(string name)
        {
            if (hashName[name] != null)
                return (PrincipleInfo)hashName[name];
            else 
                return null;
        }
    }
}
