/*
 * Loads syndrome records from JSON, derives their rank, parent id and weighted symptom list from
 * their text fields, and turns them into rule-engine facts. XSyndrome.Initialize deserializes the
 * records and indexes the eligible ones by name and by id, counting on the way how many of them
 * cite each XSymptom record. AddtoKnowledges walks the same eligible records and calls
 * XFact.Append with 有 facts for symptoms and 是 facts for parents and roots. XSymptom.Initialize
 * has to run first, and AddtoKnowledges has to run after XSyndrome.Initialize, because both rely
 * on the indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;

using System.Diagnostics;

using Newtonsoft.Json;

namespace DRAROVO.AI.RuleEngine
{
    /// <summary>
    /// One syndrome record as stored in JSON. String fields default to empty, so a field the JSON
    /// omits is never null.
    /// </summary>
    [Serializable]
    public class SyndromeInfo
    {
        public string Id = "";
        public string Type = "";
        public string Root = "";
        public string Name = "";
        public string Alias = "";
        public string Comment = "";
        public string Pathogeny = "";
        public string Description = "";
        public string Reference = "";

        public string Disease = "";

        public string Treatment = "";
        public string Prescription = "";
        public string Medicines = "";
        public string Acupuncture = "";
        public string Prevention = "";

        public string Transfer="";

        /// <summary>
        /// Integer before the first '.' of Id, so '3.12.4' has Level 3, while an empty Id or one
        /// starting with '.' has Level 0. A non-numeric first part makes int.Parse throw.
        /// </summary>
        [JsonIgnore]
        public int Level
        {
            get
            {
                string[] tag = Id.Split('.');
                return tag[0].Length > 0 ? int.Parse(tag[0]): 0;
            }
        }

        /// <summary>
        /// Id with its last dotted segment removed, so '3.12.4' gives '3.12'. An Id without a dot
        /// gives an empty string.
        /// </summary>
        [JsonIgnore]
        public string RootId {
            get
            {
                if (Id.Contains("."))
                {
                    return Id.Substring(0, Id.LastIndexOf("."));
                }
                else return "";
            }
        }

        /// <summary>
        /// Packs Id into a number: each segment is padded to two digits and a decimal point follows
        /// the first, so '3.12.4' becomes '03.1204', or 3.1204. Segments longer than two digits are
        /// kept whole. Invariant culture keeps '.' as the decimal separator.
        /// </summary>
        [JsonIgnore]
        public double IdFloat {
          get
          {
            string[] list = Id.Split( new char[] { '.' },StringSplitOptions.RemoveEmptyEntries);

            string tag = "";

            for(int i=0;i<list.Length;i++)
            {
                tag += string.Format("{0:D2}", int.Parse(list[i]));
                if (i == 0) tag += ".";
            }

            return double.Parse(tag, System.Globalization.CultureInfo.InvariantCulture);
          }
        }

        /// <summary>
        /// Builds a new weighted symptom list from Description on every read. Entries are split on
        /// '；', those starting with '#' are skipped, and a repeated name keeps only its first
        /// occurrence. The result is sorted by Weight, highest first.
        /// </summary>
        [JsonIgnore]
        public List<DetailInfo> Symptoms
        {
            get
            {
                Hashtable ha = new Hashtable();

                // Characters accepted as pulse qualities inside a '脉' entry.
                string pulses = "浮沉迟数洪细微散虚实滑涩长短弦芤紧缓革牢弱濡伏动促结代疾";

                List<DetailInfo> list = new List<DetailInfo>();

                string[] items = Description.Split(new char[] { '；' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string item in items)
                {
                    if (item.StartsWith("#"))
                    {
                        continue;
                    }

                    // A '脉' entry can list several qualities after the prefix, and each known
                    // character becomes its own '脉'+character item. The first three added weigh
                    // 1.1 and later ones 1.0, so '脉浮数' yields 脉浮 and 脉数, both at 1.1. These items
                    // are not checked against XSymptom.
                    if (item.StartsWith("脉"))
                    {
                        int c = 0;

                        string t = XBase.StripBlank(item);
                        
                        for (int i = 1; i < t.Length; i++)
                        {
                            string p = t.Substring(i, 1);

                            if(!pulses.Contains(p)){
                                continue; 
                            }
                            
                            if (ha["脉" + p] != null) continue; 

                            list.Add(new DetailInfo("脉" + p, c < 3 ? 1.1 : 1.0));

                            ha.Add("脉" + p, "脉" + p);                          

                            c++;
                        }
                    }
                    else
                    {
                        string nm = XBase.StripBlank(item);

                        // Entries shorter than two characters after stripping are ignored. The
                        // check runs before '@' is removed.
                        if (nm.Length < 2) {
                            continue;
                        }

                        string nmx = nm.Replace("@", "");

                        // Only names XSymptom knows are kept, so XSymptom must be initialized
                        // before this property is read.
                        if (XSymptom.Find(nmx) == null) {
                            continue;
                        }

                        if (ha[nmx] != null) {
                            continue; 
                        }

                        // A leading '@' gives weight 2.0. Names starting with '舌' get 1.1, and all
                        // others get 1.0.
                        if (nm.StartsWith("@")) list.Add(new DetailInfo(nmx, 2.0));
                        else list.Add(new DetailInfo(nmx, nmx.StartsWith("舌") ? 1.1 : 1.0));

                        ha.Add(nmx, nmx);
                    }
                }

                list.Sort(delegate(DetailInfo a, DetailInfo b)
                {
                    return Comparer<double>.Default.Compare(b.Weight, a.Weight);
                });

                return list;
            }

        }
    }

    /// <summary>
    /// A symptom name paired with its weight within one syndrome.
    /// </summary>
    public class DetailInfo
    {
        public string Name = "";
        public double Weight = 1.0;

        public DetailInfo(string n, double w)
        {
            Name = n;
            Weight = w;
        }
    }

    public static class XSyndrome
    {
        public static List<SyndromeInfo> Items = new List<SyndromeInfo>();

        /// <summary>
        /// Indexes of eligible records by Name and by Id. The first record with a given key wins.
        /// </summary>
        private static Hashtable hashName = new Hashtable();
        private static Hashtable hashId = new Hashtable();

        /// <summary>
        /// Replaces Items and indexes them. Errors are rethrown as a plain Exception carrying only
        /// the prefixed message.
        /// </summary>
        public static void Initialize(string filename)
        {
            try
            {
                Items = JsonConvert.DeserializeObject<List<SyndromeInfo>>(DocumentHelper.Load(filename));

                Hashing();
            }
            catch (Exception e)
            {
                throw new Exception("XSyndrome.Initialize:" + e.Message);
            }
        }

        private static void Save(string filename)
        {
            try
            {
                System.IO.File.WriteAllText(filename, JsonFormater.Execute(JsonConvert.SerializeObject(Items)), System.Text.Encoding.UTF8);
            }
            catch (Exception e)
            {
                throw new Exception("XSyndrome.Save:" + e.Message);
            }
        }

        /// <summary>
        /// Skips records with Level above 15, Level-1 records with an empty Comment, and names that
        /// start with '#' or contain '·'. AddtoKnowledges applies the same four filters. Each kept
        /// record adds one to the Frequency of every symptom it lists, which XSymptom.HtmlContent
        /// uses to order tiles.
        /// </summary>
        private static void Hashing()
        {
            foreach (SyndromeInfo syi in Items)
            {
                if (syi.Level > 15) continue;

                if (syi.Comment.Length < 1 && syi.Level == 1) continue; 

                if (syi.Name.StartsWith("#")) continue;

                if (syi.Name.Contains("·")) continue;

                if (hashName[syi.Name] == null)
                {
                    hashName.Add(syi.Name, syi);
                }

                if (hashId[syi.Id] == null)
                {
                    hashId.Add(syi.Id, syi);
                }

                foreach (DetailInfo item in syi.Symptoms)
                {
                    SymptomInfo syx = XSymptom.Find(item.Name);

                    // Listed names with no XSymptom record, such as pulse items missing from the
                    // symptom catalogue, are written to debug output as 'syndrome@symptom' and
                    // skipped.
                    if (syx == null) { Debug.WriteLine(syi.Name + "@" + item.Name); continue; }

                    syx.Frequency++;
                }
            }
        }

        private static void Rebuid()
        {
        }

        /// <summary>
        /// Returns the indexed record or null. Records dropped by the Hashing filters are never
        /// found.
        /// </summary>
        public static SyndromeInfo Find(string name)
        {
            if (hashName[name] != null) return (SyndromeInfo)hashName[name];
            else return null;
        }

        public static SyndromeInfo FindById(string id)
        {
            if (hashId[id] != null) return (SyndromeInfo)hashId[id];
            else return null;
        }

        /// <summary>
        /// Emits facts for every eligible record: one 有 fact per listed symptom, a 是 fact to the
        /// indexed record whose Id equals its RootId, and a 是 fact to each indexed name in Root.
        /// For Id '3.12', the parent looked up is '3'. A parent or root that was filtered out
        /// produces no fact.
        /// </summary>
        public static void AddtoKnowledges()
        {
            foreach (SyndromeInfo syi in Items)
            {
                if (syi.Level > 15) continue;

                if (syi.Comment.Length < 1 && syi.Level == 1) continue; 

                if (syi.Name.StartsWith("#")) continue;

                if (syi.Name.Contains("·")) continue;

                // Read once into a local, since every access of Symptoms parses Description again.
                List<DetailInfo> list = syi.Symptoms;

                foreach (DetailInfo item in list)
                {
                    XFact.Append(1, syi.Name, "有", item.Name);
                }

                if (syi.Id.Contains("."))
                {
                    string did = syi.RootId;

                    if (hashId[did] != null)
                    {
                        SyndromeInfo ds = (SyndromeInfo)hashId[did];

                        XFact.Append(1, syi.Name, "是", ds.Name);
                    }
                }


                if (syi.Root.Length > 0)
                {
                    // Root holds names separated by '；'. Names that are not indexed are ignored.
                    string [] roots = syi.Root.Split(new char[]{'；'}, StringSplitOptions.RemoveEmptyEntries);

                    foreach(string item in roots)
                    {
                        if (hashName[item] != null)
                        {
                            XFact.Append(1, syi.Name, "是", item);
                        }
                    }
                }
            }
        }
    }
}
