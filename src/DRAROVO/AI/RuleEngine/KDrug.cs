/*
 * Holds a list of herb records read from a JSON document and answers lookups on it.
 * XDrug.Initialize must run first: it deserializes the list and builds a name index, which Find
 * reads, while FindFunction scans the list itself. DrugInfo.Show renders one record as an HTML
 * page framed by XBase.HEAD and XBase.FOOT.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

using Newtonsoft.Json;

namespace DRAROVO.AI.RuleEngine
{
    [Serializable]
    public class DrugInfo
    {
        /// <summary>
        /// Fields default to empty so that Show's Length checks also work for records whose JSON
        /// omits them.
        /// </summary>
        public string Id = "";
        public string Name = "";
        public string Alias = "";
        public string Function = "";
        public string Description = "";

        public string Show()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(XBase.HEAD(Name));
            sb.AppendLine("<div style=\"height:55px;text-align:left;\">");
            sb.AppendLine("<a href=\"javascript:void(0)\" onclick=\"document.getElementById('result').value='home://';\">首页</a> &gt; ");
            sb.AppendLine("中药");
            sb.AppendLine("</div>");
            sb.AppendLine("<center><font style=\"font-size:35px;font-weight:bold;\">" + Name + "</font></center><br>");
            // Each optional section is written only when its text is non-empty.
            if (Alias.Length > 0) sb.AppendLine("<br><b><u>别名</u></b>：" + Alias + "<br>");
            if (Function.Length > 0) sb.AppendLine("<br><b><u>功效</u></b>：" + Function + "<br>");
            if (Description.Length > 0) sb.AppendLine("<br><b><u>说明</u></b>：" + Description + "<br>");
            sb.AppendLine(XBase.FOOT());
            return sb.ToString();
        }
    }

    public static class XDrug
    {
        private static List<DrugInfo> Items = new List<DrugInfo>();
        private static Hashtable hashName = new Hashtable();

        /// <summary>
        /// Any failure, including a missing file reported by DocumentHelper.Load, is rethrown as a
        /// plain Exception whose message is prefixed with the method name.
        /// </summary>
        public static void Initialize(string filename)
        {
            try
            {
                Items = JsonConvert.DeserializeObject<List<DrugInfo>>(DocumentHelper.Load(filename));
                Hashing();
            }
            catch (Exception e)
            {
                throw new Exception("XDrug.Initialize:" + e.Message);
            }
        }

        /// <summary>
        /// When names repeat, only the first record in file order is indexed; later ones are
        /// reachable only through Items.
        /// </summary>
        private static void Hashing()
        {
            foreach (DrugInfo d in Items)
            {
                if (hashName[d.Name] == null)
                {
                    hashName.Add(d.Name, d);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown name; a null name throws, since Hashtable rejects null keys.
        /// </summary>
        public static DrugInfo Find(string name)
        {
            if (hashName[name] != null)
                return (DrugInfo)hashName[name];
            else
                return null;
        }

        /// <summary>
        /// Matches exact entries, split on the full-width semicolon, against the principle and its
        /// aliases. Example: aliases "A；B" give {principle, A, B}, and a herb whose Function is
        /// "B；C" is listed once, in Items order. An unknown principle matches only its own name.
        /// </summary>
        public static List<string> FindFunction(string principle)
        {
            List<string> names = new List<string>();
            names.Add(principle);
            PrincipleInfo pi = XPrinciple.Find(principle);
            if (pi != null) names.AddRange(pi.Alias.Split(new char[] { '；' }, StringSplitOptions.RemoveEmptyEntries));

            List<string> drugs = new List<string>();
            foreach (DrugInfo d in Items)
            {
                foreach (string f in d.Function.Split(new char[] { '；' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (names.Contains(f))
                    {
                        drugs.Add(d.Name);
                        break;
                    }
                }
            }
            return drugs;
        }
    }
}
