/*
 * Keeps a static, in-memory store of entity–predicate–ability facts, loaded from JSON or added
 * through Append, and indexes each fact in several hashtables. Query fills each rule's variable
 * with the ids and entities of facts that share the rule's predicate and ability. Rules that use
 * the same variable name are intersected by entity. Optimization turns those variable values into
 * weighted syndrome scores. OptimizationSecond scores every eligible XSyndrome entry by matching
 * its symptoms, and those of its ancestors, against rule abilities, then returns the top three of
 * each syndrome type. Index must run for a fact before Query can find it.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Newtonsoft.Json;

namespace DRAROVO.AI.RuleEngine
{
    /// <summary>
    /// One fact triple. Entity, Predicate and Ability are combined into the lookup keys All and
    /// Right.
    /// </summary>
    public class FactInfo
    {
        public string Id = "";
        public string Entity = "";
        public string Predicate = "";
        public string Ability = "";
        public double Confidence = 1;

        [JsonIgnore]
        public string All                                   //返回用于内部配对的键值
        {
            get
            {
                return Entity + KCommon.SplitString + Predicate + KCommon.SplitString + Ability;
            }
        }

        [JsonIgnore]
        public string Right
        {
            get
            {
                return KCommon.SplitString + Predicate + KCommon.SplitString + Ability;
            }
        }
    }

    public static class XFact
    {
        private static List<FactInfo> Items = new List<FactInfo>();         //所有事实
        /// <summary>
        /// Maps All to its fact. HashItem maps Id to fact. HashEntity maps an entity to the list of
        /// abilities from its "是" facts. HashAbility maps Right to a '^'-joined list of fact ids.
        /// </summary>
        private static Hashtable HashAll = new Hashtable();                 //All的索引
        private static Hashtable HashItem = new Hashtable();
        private static Hashtable HashEntity = new Hashtable();
        private static Hashtable HashAbility = new Hashtable();

        public static void Initialize(string filename)
        {
            try
            {
                Items = JsonConvert.DeserializeObject<List<FactInfo>>(DocumentHelper.Load(filename));
                foreach (FactInfo fi in Items)
                {
                    // A fact whose All key is already indexed stays in Items but is not indexed
                    // again. Without this check, HashAll.Add would throw on the repeated key.
                    if (HashAll[fi.All] == null) Index(fi);
                }
            }
            catch (Exception e)
            {
                // Any load, parse or indexing failure is rethrown with only its message kept,
                // prefixed with the method name.
                throw new Exception("XFact.Initialize:" + e.Message);
            }
        }

        public static bool Append(int level, string entity, string predicate, string ability)
        {
            FactInfo fi = new FactInfo();
            // The id is the level as two digits followed by the next sequence number as six
            // digits. For example, level 3 with 41 existing items gives "03000042".
            fi.Id = string.Format("{0:D2}{1:D6}", level, Items.Count + 1);
            // '^' is the field separator inside the keys, so it is stripped from each part before
            // use. A part that is empty after trimming makes the call return false without storing
            // anything.
            entity = entity.Replace(KCommon.SplitString, "").Trim();
            if (entity.Length < 1) return false;
            fi.Entity = entity;
            fi.Predicate = predicate.Replace(KCommon.SplitString, "").Trim();
            if (fi.Predicate.Length < 1) return false;
            fi.Ability = ability.Replace(KCommon.SplitString, "").Trim();
            if (fi.Ability.Length < 1) return false;
            if (HashAll[fi.All] != null) return false;
            Items.Add(fi);
            Index(fi);
            return true;
        }

        private static void Index(FactInfo fi)
        {
            HashAll.Add(fi.All, fi);
            HashItem[fi.Id] = fi;
            // Ids accumulate under the shared Right key. The first fact stores "03000001", and a
            // later one with the same predicate and ability turns it into "03000001^03000007".
            HashAbility[fi.Right] = (HashAbility[fi.Right] == null) ? fi.Id : HashAbility[fi.Right] + KCommon.SplitString + fi.Id;
            // Only facts with the "是" predicate feed HashEntity, which collects every such ability
            // for the entity in indexing order.
            if (fi.Predicate == "是")
            {
                if (HashEntity[fi.Entity] == null)
                {
                    List<string> nl = new List<string>();
                    nl.Add(fi.Ability);
                    HashEntity.Add(fi.Entity, nl);
                }
                else
                {
                    List<string> nl = (List<string>)HashEntity[fi.Entity];
                    nl.Add(fi.Ability);
                }
            }
        }

        private static void BuildMap()
        {
            List<FactInfo> items = new List<FactInfo>();
            foreach (FactInfo fi in Items)
            {
                if (fi.Predicate == "是")
                {
                    items.Add(fi);
                }
            }
            foreach (FactInfo fi in items)
            {
                List<string> Atlas = new List<string>();
                Atlas.Add(fi.Entity);
                Atlas.Add(fi.Ability);
                string CloseItem = fi.Ability;
                string Closeability = null;
                while (CloseItem.Length > 0)
                {
                    Closeability = "";
                    foreach (FactInfo fi2 in items)
                    {
                        if (fi2 == fi)
                        {
                        }
                        else if (fi2.Entity == CloseItem)
                        {
                            Atlas.Add(fi2.Ability);
                            Closeability = fi2.Ability;
                        }
                    }
                    CloseItem = Closeability;
                }
            }
        }

        /// <summary>
        /// Walks the subordinate tree depth-first. For every fact about a subordinate entity, it
        /// appends "child.parent^predicate^ability" to nx, then recurses into that subordinate's
        /// own subordinates.
        /// </summary>
        private static void EntityHypotaxis(ref List<string> nx, EntityInfo ru)
        {
            if (ru.Hypotaxis != null)
            {
                foreach (EntityInfo ex in ru.Hypotaxis)
                {
                    foreach (FactInfo f in Items)
                    {
                        if (f.Entity != ex.Name)
                        { }
                        else
                            nx.Add(ex.Name + KCommon.ParentSplitString + ru.Name + KCommon.SplitString + f.Predicate + KCommon.SplitString + f.Ability);
                    }
                    EntityHypotaxis(ref nx, ex);
                }
            }
        }

        public static void Query(ref List<RuleInfo> rules)
        {
            // ht is keyed by variable name and holds the VarInfo of the first rule that used each
            // name. Later rules with that name narrow that first object's Value instead of their
            // own.
            Hashtable ht = new Hashtable();
            foreach (RuleInfo ri in rules)
            {
                // A rule with no fact sharing its predicate and ability is skipped, so it leaves
                // its variable unchanged.
                if (HashAbility[ri.Right] == null)
                {
                    continue;
                }
                string right = (string)HashAbility[ri.Right];
                string[] rights = right.Split(new char[] { KCommon.SplitChar }, StringSplitOptions.RemoveEmptyEntries);
                List<string> l = new List<string>();
                foreach (string a in rights)
                {
                    if (HashItem[a] == null) continue;
                    // Each match becomes "id:entity". Ids no longer present in HashItem are
                    // dropped.
                    l.Add(a + KCommon.VarSplitString + ((FactInfo)HashItem[a]).Entity);
                }
                if (ht[ri.Var.Name] == null)
                {
                    ht.Add(ri.Var.Name, ri.Var);
                    ri.Var.Value = string.Join(KCommon.SplitString, l.ToArray());
                }
                else
                {
                    // Intersects by entity, the text after ':'. For example, an existing value
                    // "03000001:A^03000002:B" combined with a new list ["03000005:A"] becomes
                    // "03000001,03000005:A", and B is dropped because no new fact names it.
                    VarInfo vr = (VarInfo)ht[ri.Var.Name];
                    string[] v = vr.Value.Split(new char[] { KCommon.SplitChar }, StringSplitOptions.RemoveEmptyEntries);
                    List<string> l2 = new List<string>();
                    for (int i = 0; i < v.Length; i++)
                    {
                        for (int j = 0; j < l.Count; j++)
                        {                           
                            string[] a = v[i].Split(new char[] { KCommon.VarSplitChar }, StringSplitOptions.RemoveEmptyEntries);
                            string[] b = l[j].Split(new char[] { KCommon.VarSplitChar }, StringSplitOptions.RemoveEmptyEntries);
                            if (a.Length < 2) continue;
                            if (b.Length < 2) continue;
                            if (a[1] == b[1])
                            { 
                                if(a[0] != b[0])
                                { 
                                    l2.Add(a[0] + "," + b[0] + KCommon.VarSplitString + b[1]);
                                }
                                else
                                {
                                    // When the same fact id appears on both sides, it is kept once
                                    // rather than listed twice.
                                    l2.Add(b[0] + KCommon.VarSplitString + b[1]);
                                }
                            }
                        }
                    }
                    vr.Value = string.Join(KCommon.SplitString, l2.ToArray());
                }
            }
        }

        /// <summary>
        /// Scores syndromes found in the rules' variable values. The result is sorted by descending
        /// Weight and holds only syndromes with level 3 or more.
        /// </summary>
        private static List<PointInfo> Optimization(ref List<RuleInfo> rules)
        {
            Hashtable usedrule = new Hashtable();
            Hashtable fitted = new Hashtable();
            foreach (RuleInfo r in rules)
            {
                FitInfo fi = new FitInfo();
                fi.FactName = r.Name;
                fi.cons = Symptom2List(r.Var.Value);
                foreach (var c in fi.cons)
                {
                    foreach (SyndromeInfo syn in c.syns)
                    {
                        // The first time a rule–syndrome pair is seen it adds 1, and every
                        // occurrence adds 0.01. The integer part therefore counts distinct rules,
                        // and the hundredths count total occurrences. For example, a syndrome in
                        // two rules that occurs three times in all gets 2.03.
                        string keystr = r.Name + "." + syn.Name;
                        if (usedrule[keystr] == null)
                        {
                            usedrule.Add(keystr, 1);
                            if (fitted[syn.Name] == null)
                            {
                                fitted.Add(syn.Name, 1.00);
                            }
                            else
                            {
                                fitted[syn.Name] = (double)fitted[syn.Name] + 1;
                            }
                        }
                        if (fitted[syn.Name] == null)
                        {
                            fitted.Add(syn.Name, 0.01);
                        }
                        else
                        {
                            fitted[syn.Name] = (double)fitted[syn.Name] + 0.01;
                        }
                    }
                }
            }
            List<PointInfo> point = new List<PointInfo>();
            foreach (DictionaryEntry fi in fitted)
            {
                PointInfo pi = new PointInfo();
                pi.FactName = (string)fi.Key;
                pi.Weight = (double)fi.Value;
                pi.FittedRules = (int)Math.Floor(pi.Weight);
                // Truncating (Weight − FittedRules) × 100 to an int recovers the occurrence count
                // from the hundredths.
                pi.FittedDetails = (int)((pi.Weight - pi.FittedRules) * 100);
                point.Add(pi);
            }
            List<PointInfo> syns = new List<PointInfo>();
            Hashtable his = new Hashtable();
            foreach (PointInfo pi in point)
            {
                SyndromeInfo syn = XSyndrome.Find(pi.FactName);
                if (syn.Id.Length < 1) continue;
                if (syn.Level < 3) continue;
                // Levels 3 to 5 become Type 1, and anything higher becomes Type 2. his indexes the
                // kept points by name for the second pass.
                pi.Type = (syn.Level <= 5) ? 1 : 2;
                syns.Add(pi);
                if (his[pi.FactName] == null) his.Add(pi.FactName, pi);
            }
            foreach (RuleInfo r in rules)
            {
                FitInfo fi = new FitInfo();
                fi.FactName = r.Name;
                fi.cons = Symptom2List(r.Var.Value);
                int NoPoint = 0;
                int HasPoint = 0;
                foreach (var c in fi.cons)
                {
                    foreach (SyndromeInfo syn in c.syns)
                    {
                        if (his[syn.Name] != null)
                        {
                            PointInfo pi = (PointInfo)his[syn.Name];
                            if (pi.Type == 1) NoPoint++;
                            if (pi.Type == 2) HasPoint++;
                        }
                    }
                }
                // A rule adds to DoubleFitted only when it references both a Type 1 and a Type 2
                // syndrome. Each kept syndrome occurrence in such a rule then adds one.
                if (NoPoint == 0 || HasPoint == 0)
                {
                }
                else
                {
                    foreach (var c in fi.cons)
                    {
                        foreach (SyndromeInfo syn in c.syns)
                        {
                            if (his[syn.Name] != null)
                            {
                                PointInfo pi = (PointInfo)his[syn.Name];
                                pi.DoubleFitted++;
                            }
                        }
                    }
                }
            }
            foreach (PointInfo pi in syns)
            {
                SyndromeInfo syn = XSyndrome.Find(pi.FactName);
                if (syn != null)
                {
                    pi.SymptomFitted = syn.Symptoms.Count;
                }
                // T1 is the square root of the share of rules fitted, T2 is the fourth root of
                // fitted rules per listed symptom, and T3 is the square root of the share of
                // double-fitted rules. For example, 4 rules, FittedRules 1, FittedDetails 2, 16
                // symptoms and no double fits give T1 = √0.255 ≈ 0.505, T2 = 0.5 and T3 = 1, so
                // Weight ≈ 0.25.
                double T1 = Math.Sqrt((pi.FittedRules * 1.00 + pi.FittedDetails * 0.01) / (rules.Count * 1.00));
                // FittedRules is at least 1 here. A syndrome with zero symptoms therefore gives an
                // infinite ratio, which is then capped to 1.
                double T2 = Math.Sqrt(Math.Sqrt((pi.FittedRules * 1.00) / (pi.SymptomFitted * 1.00)));
                double T3 = Math.Sqrt((pi.DoubleFitted * 1.00) / (rules.Count * 1.00));
                if (T1 >= 1.00) T1 = 1.00;
                if (T2 >= 1.00) T2 = 1.00;
                if (T3 >= 1.00) T3 = 1.00;
                // A T3 below 0.01, including zero, is treated as 1. Syndromes never double-fitted
                // are therefore not zeroed out.
                if (T3 < 0.01) T3 = 1.00;
                pi.Weight = T1 * T2 * T3;
                if (pi.Weight >= 1.00) pi.Weight = 1.00;
            }
            syns.Sort(delegate(PointInfo a, PointInfo b) { return Comparer<double>.Default.Compare(b.Weight, a.Weight); });
            return syns;
        }

        public static List<PointInfo> OptimizationSecond(List<RuleInfo> rules)
        {
            // his starts as a map from rule ability to the first rule with that ability. The loop
            // below also stores "syndrome.symptom" keys in the same table, and those keys persist
            // across all syndromes.
            Hashtable his = new Hashtable();
            foreach (RuleInfo r in rules)
            {
                if (his[r.Ability] == null)
                {
                    his.Add(r.Ability, r);
                }
            }
            List<PointInfo> syns = new List<PointInfo>();
            foreach (SyndromeInfo syn in XSyndrome.Items)
            {
                // Only syndromes with a non-empty Id and a level from 3 to 15 are scored,
                // excluding names that start with "#" or contain "·".
                if (syn.Id.Length < 1) continue;
                if (syn.Level < 3) continue;
                if (syn.Level > 15) continue;
                if (syn.Comment.Length < 1 && syn.Level == 1) continue;
                if (syn.Name.StartsWith("#")) continue;
                if (syn.Name.Contains("·")) continue;
                PointInfo pi = new PointInfo();
                pi.Type = (syn.Level <= 5) ? 1 : 2;
                pi.FactName = syn.Name;
                string lstsyn = "";
                int depth = 1;
                SyndromeInfo xsyn = syn;
                // Climbs from the syndrome through its ancestors, with depth 1 at the syndrome
                // itself. The loop ends when no parent is found.
                while (xsyn != null)
                {
                    int con = 0;
                    foreach (DetailInfo di in xsyn.Symptoms)
                    {
                        if (his[di.Name] != null)
                        {
                            // A symptom named as a rule ability adds 0.618^depth × its weight for
                            // the first five matches at this level, and 0.618^(2·depth) × weight
                            // after that. For example, weight 1 at depth 1 adds 0.618.
                            if (con < 5)
                                pi.Weight += Math.Pow(0.618, 1 * depth) * di.Weight;
                            else
                                pi.Weight += Math.Pow(0.618, 2 * depth) * di.Weight;
                            con++;
                        }
                        if (his[xsyn.Name + "." + di.Name] == null)
                        {
                            his.Add(xsyn.Name + "." + di.Name, di.Name);
                        }
                        // Adds a bonus when the level visited just before (lstsyn) also lists a
                        // symptom with this name. On the first level lstsyn is empty, so the key
                        // is "." plus the name. Note that 0.381924 equals 0.618², so the
                        // later-match bonus is 0.618^(4·(depth+1)).
                        if (his[lstsyn + "." + di.Name] != null)
                        {
                            if (con < 5)
                                pi.Weight += Math.Pow(0.618, 2 * (depth + 1)) * di.Weight;
                            else
                                pi.Weight += Math.Pow(0.381924, 2 * (depth + 1)) * di.Weight;
                            con++;
                        }
                    }
                    lstsyn = xsyn.Name;
                    // The parent comes from RootId. If Root is also set, its first '；'-separated
                    // name is looked up, and that syndrome replaces the RootId parent when there
                    // is none or when it has the larger IdFloat.
                    SyndromeInfo parent = XSyndrome.FindById(xsyn.RootId);
                    if (xsyn.Root.Length > 0)
                    {
                        string[] root = xsyn.Root.Split(new char[] { '；' }, StringSplitOptions.RemoveEmptyEntries);
                        SyndromeInfo firstRoot = XSyndrome.Find(root[0]);
                        if (parent == null)
                        {
                            parent = firstRoot;
                        }
                        else
                        {
                            if (firstRoot != null)
                            {
                                if (firstRoot.IdFloat > parent.IdFloat)
                                {
                                    parent = firstRoot;
                                }
                            }
                        }
                    }
                    xsyn = parent;
                    depth++;
                }
                syns.Add(pi);
            }
            syns.Sort(delegate(PointInfo a, PointInfo b) { return Comparer<double>.Default.Compare(b.Weight, a.Weight); });
            List<PointInfo> lst = new List<PointInfo>();
            int i = 0;
            // Takes up to three Type 1 syndromes and then up to three Type 2 syndromes, in
            // descending weight. The list is indexed as 0–2 and 3–5 below, so at least three of
            // each type must pass the filters.
            while (i < syns.Count && lst.Count < 3)
            {
                if (syns[i].Type == 1)
                {
                    lst.Add(syns[i]);
                }
                i++;
            }
            i = 0;
            while (i < syns.Count && lst.Count < 6)
            {
                if (syns[i].Type == 2)
                {
                    lst.Add(syns[i]);
                }
                i++;
            }
            // When the first and third scores of a group are within 10% of the first, the second
            // is scaled by 0.75 and the third by 0.35.
            if ((lst[0].Weight - lst[2].Weight) < (lst[0].Weight * 0.10))
            {
                lst[1].Weight *= 0.75;
                lst[2].Weight *= 0.35;
            }
            if ((lst[3].Weight - lst[5].Weight) < (lst[3].Weight * 0.10))
            {
                lst[4].Weight *= 0.75;
                lst[5].Weight *= 0.35;
            }
            double wweight;
            // Subtracts 0.8 × the group's third weight from each score and divides by the adjusted
            // total, so the three results sum to 1 when that total is positive. For example, 5, 3
            // and 2 give a total of 5.2 and the results 0.654, 0.269 and 0.077. lst[2] is updated
            // last because the two lines before it still need its old value.
            wweight = (lst[0].Weight + lst[1].Weight + lst[2].Weight) - (3 * lst[2].Weight * 0.8);
            if (wweight <= 0) wweight = 1;
            lst[0].Weight = (lst[0].Weight - lst[2].Weight * 0.8) / wweight;
            lst[1].Weight = (lst[1].Weight - lst[2].Weight * 0.8) / wweight;
            lst[2].Weight = (lst[2].Weight - lst[2].Weight * 0.8) / wweight;
            wweight = (lst[3].Weight + lst[4].Weight + lst[5].Weight) - (3 * lst[5].Weight * 0.8);
            if (wweight <= 0) wweight = 1;
            lst[3].Weight = (lst[3].Weight - lst[5].Weight * 0.8) / wweight;
            lst[4].Weight = (lst[4].Weight - lst[5].Weight * 0.8) / wweight;
            lst[5].Weight = (lst[5].Weight - lst[5].Weight * 0.8) / wweight;
            return lst;
        }

        /// <summary>
        /// Splits a variable value on '^', drops the id before ':', and splits the rest on '.'. For
        /// example, "03000001:A.B^03000002:C" yields A, B and C.
        /// </summary>
        private static List<string> SymptomList(string strValue)
        {
            List<string> symptoms = new List<string>();
            string[] s = strValue.Split(new char[] { KCommon.SplitChar }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s2 in s)
            {
                string[] s3 = s2.Split(new char[] { KCommon.VarSplitChar }, StringSplitOptions.RemoveEmptyEntries);
                int i = 0;
                foreach (string s4 in s3)
                {
                    if (i > 0)
                    {
                        string[] s5 = s4.Split(new char[] { KCommon.ParentSplitChar }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string s6 in s5)
                        {
                            symptoms.Add(s6);
                        }
                    }
                    i++;
                }
            }
            return symptoms;            
        }

        private static List<ConnectInfo> Symptom2List(string strValue)
        {
            List<ConnectInfo> symptoms = new List<ConnectInfo>();
            string[] s = strValue.Split(new char[] { KCommon.SplitChar }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s2 in s)
            {
                string[] s3 = s2.Split(new char[] { KCommon.VarSplitChar }, StringSplitOptions.RemoveEmptyEntries);
                ConnectInfo ci = new ConnectInfo();
                // Wraps each name in braces, so "03000001:A.B" becomes "03000001:{A}.{B}".
                ci.Source = s2.Replace(":", ":{").Replace(".", "}.{") + "}";
                ci.FittingId = s3[0];
                int i = 0;
                foreach (string s4 in s3)
                {
                    if (i > 0)
                    {
                        string[] s5 = s4.Split(new char[] { KCommon.ParentSplitChar }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string s6 in s5)
                        {
                            ci.syns.Add(XSyndrome.Find(s6));
                        }
                    }
                    i++;
                }
                symptoms.Add(ci);
            }
            return symptoms;
        }
    }

    /// <summary>
    /// A rule pattern whose Right has the same shape as FactInfo.Right, so it can be looked up in
    /// HashAbility. The constructor argument h is the predicate. After Query, Var.Value holds the
    /// matching "id:entity" entries.
    /// </summary>
    public class RuleInfo
    {
        public string Id = "";
        public string Name = "";
        public VarInfo Var = null;
        public string Predicate = "";
        public string Ability = "";

        public RuleInfo(string n, VarInfo v, string h, string a)
        {
            this.Name = n;
            this.Var = v;
            this.Predicate = h;
            this.Ability = a;
        }

        public string Right
        {
            get
            {
                return KCommon.SplitString + Predicate + KCommon.SplitString + Ability;
            }
        }
    }

    public class VarInfo
    {
        public string Name = "";
        public string Value = "";

        public VarInfo()
        { 
        }

        public VarInfo(string n, string v)
        { 
            this.Name = n;
            this.Value = v;
        }
    }

    public class FitInfo
    {
        public string FactName = "";
        public List<ConnectInfo> cons = new List<ConnectInfo>();
    }

    public class ConnectInfo
    {
        public string Source = "";
        public string FittingId = "";
        public List<SyndromeInfo> syns = new List<SyndromeInfo>();
    }

    /// <summary>
    /// Score record for one syndrome. Type is 1 or 2 by level, and Weight is first a raw score and
    /// later replaced by the final score.
    /// </summary>
    public class PointInfo
    {
        public int Type = 0;
        public string FactName = "";
        public int FittedRules = 0;
        public int FittedDetails = 0;
        public double Weight = 0.00;
        public int DoubleFitted = 0;
        public int SymptomFitted = 0;
    }
}
