/*
 * Holds an in-memory catalogue of symptom records loaded from JSON and renders it as a clickable
 * HTML symptom picker. Initialize deserializes the list and indexes it by name. Find answers
 * lookups from that index, and XSyndrome raises each record's Frequency through it. Htmlpage
 * returns the page shell with its click scripts, and HtmlContent returns the table of symptom
 * tiles, grouped by body part or department and ordered by Frequency. Initialize must run before
 * Find or HtmlContent, and Frequency only carries counts once XSyndrome has indexed its records
 * after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Text;

using DRAROVO.AI.RuleEngine;

using Newtonsoft.Json;

namespace DRAROVO.AI.RuleEngine
{
    public static class XSymptom
    {
        /// <summary>
        /// Records in file order. HtmlContent groups only consecutive records, so records of one
        /// group that are not adjacent end up in separate rows.
        /// </summary>
        private static List<SymptomInfo> Items = new List<SymptomInfo>();

        /// <summary>
        /// Name-to-record index filled by Hashing. Find relies on this non-generic Hashtable
        /// returning null from its indexer for an absent key.
        /// </summary>
        private static Hashtable hash = new Hashtable();

        /// <summary>
        /// Replaces Items with the records deserialized from the text that
        /// DocumentHelper.Load(filename) returns, then rebuilds the name index. Any failure,
        /// including a JSON error, is rethrown as a plain Exception whose message is prefixed with
        /// the method name. Only the original message text is kept.
        /// </summary>
        public static void Initialize(string filename)
        {
            try
            {
                Items = JsonConvert.DeserializeObject<List<SymptomInfo>>(DocumentHelper.Load(filename));

                // Indexing has to follow deserialization. It also resets every Frequency to zero
                // before XSyndrome counts them.
                Hashing();
            }
            catch (Exception e)
            {
                throw new Exception("XSymptom.Initialize:" + e.Message);
            }
        }

        private static void Save(string filename)
        {
            try
            {
                // Serializes the whole list, passes the JSON through JsonFormater.Execute and
                // overwrites the file as UTF-8.
                System.IO.File.WriteAllText(filename, JsonFormater.Execute(JsonConvert.SerializeObject(Items)), Encoding.UTF8);
            }
            catch (Exception e)
            {
                throw new Exception("XSymptom.Save:" + e.Message);
            }
        }

        /// <summary>
        /// Zeroes each record's Frequency and adds the record under its Name. When two records
        /// share a name, the first in list order stays in the index.
        /// </summary>
        private static void Hashing()
        {
            foreach (SymptomInfo syx in Items)
            {
                syx.Frequency = 0;

                // Checking first keeps Hashtable.Add from throwing on a duplicate name. A null
                // Name makes the indexer throw ArgumentNullException.
                if (hash[syx.Name] == null)
                {
                    hash.Add(syx.Name, syx);
                }
            }
        }

        /// <summary>
        /// Returns the record indexed under name, or null when there is none. A null name makes the
        /// Hashtable indexer throw ArgumentNullException.
        /// </summary>
        public static SymptomInfo Find(string name)
        {
            if (hash[name] != null) return (SymptomInfo)hash[name];
            else return null;
        }

        #region >> 网页阅读

        /// <summary>
        /// Builds the fixed HTML shell. It contains styles for unselected (xa) and selected (xb)
        /// symptom tiles, a hidden input named result that carries the user's choice back as a
        /// URL-like string, an empty content span, and the scripts that the markup from HtmlContent
        /// calls. The returned text is identical on every call.
        /// </summary>
        public static string Htmlpage()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<!DOCTYPE html>");
            sb.AppendLine("<html>");
            sb.AppendLine("<head>");
            sb.AppendLine("<meta http-equiv=\"content-type\" content=\"text/html; charset=utf-8\" />");
            sb.AppendLine("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\">");

            sb.AppendLine("<style>");
            sb.AppendLine("table { border-collapse:collapse; }");
            sb.AppendLine("td { padding:10px;padding-bottom:5px; }");
            sb.AppendLine("input[type='text'] { padding:3px;font-size:16px; }");
            sb.AppendLine("input[type='submit'] { width:75px;height:27px;font-size:16px;border-radius:3px;cursor:pointer; }");

            sb.AppendLine(".xa { float:left;margin-right:10px;margin-bottom:10px;width:100px;height:45px;line-height:45px;text-align:center;cursor:pointer;background-color:#EEEEEE;border:solid 1px #888888;border-radius:5px;overflow:hidden; }");
            sb.AppendLine(".xa:hover { float:left;margin-right:10px;margin-bottom:10px;width:100px;height:45px;line-height:45px;text-align:center;cursor:pointer;background-color:#F2EEC1;color:#000000;border:solid 1px #888888;border-radius:5px;font-size:21px;font-weight:bold;overflow:hidden; }");

            sb.AppendLine(".xb { float:left;margin-right:10px;margin-bottom:10px;width:100px;height:45px;line-height:45px;text-align:center;cursor:pointer;background-color:#FF6701;color:#FFFFFF;border:solid 1px #888888;border-radius:5px;font-size:21px;font-weight:bold;overflow:hidden; }");

            // Turns off text selection on every element, so clicking tiles toggles them without
            // highlighting text.
            sb.AppendLine("* {");
            sb.AppendLine("moz-user-select: -moz-none;");
            sb.AppendLine("-moz-user-select: none;");
            sb.AppendLine("-o-user-select:none;");
            sb.AppendLine("-khtml-user-select:none;");
            sb.AppendLine("-webkit-user-select:none;");
            sb.AppendLine("-ms-user-select:none;");
            sb.AppendLine("user-select:none;");
            sb.AppendLine("}");

            sb.AppendLine("</style>");
            sb.AppendLine("</head>");

            // Suppressing the context menu and selection start keeps right-clicks and drags from
            // disturbing the tiles.
            sb.AppendLine("<body style=\"background-color:#FAFAFE;\" oncontextmenu=\"return false;\" onselectstart=\"return false;\">");

            sb.AppendLine("<center>");
            sb.AppendLine("<input type=\"hidden\" id=\"result\" name=\"result\" value=\"\">");
            sb.AppendLine("<span id='content'></span>");

            sb.AppendLine("<script language=\"javascript\">");

            // K handles the gender radios. It hides all seven gender-specific rows, shows those
            // matching the chosen value (one 男子 row, five 妇女 rows or one 小儿 row), then refreshes
            // the result. It relies on every one of those row ids being present in the page.
            sb.AppendLine("function K(obj) { ");
            sb.AppendLine("    document.getElementById(\"people_type_male_1\").style.display = \"none\";");
            sb.AppendLine("    document.getElementById(\"people_type_female_1\").style.display = \"none\";");
            sb.AppendLine("    document.getElementById(\"people_type_female_2\").style.display = \"none\";");
            sb.AppendLine("    document.getElementById(\"people_type_female_3\").style.display = \"none\";");
            sb.AppendLine("    document.getElementById(\"people_type_female_4\").style.display = \"none\";");
            sb.AppendLine("    document.getElementById(\"people_type_female_5\").style.display = \"none\";");

            sb.AppendLine("    document.getElementById(\"people_type_children_1\").style.display = \"none\";");

            sb.AppendLine("    if(obj.value==\"男子\") { document.getElementById(\"people_type_male_1\").style.display = \"\"; }");

            sb.AppendLine("    if(obj.value==\"小儿\") { document.getElementById(\"people_type_children_1\").style.display = \"\"; }");

            sb.AppendLine("    if(obj.value==\"妇女\") { for(var j=1; j<=5; j++) { document.getElementById(\"people_type_female_\" + j).style.display = \"\"; } }");

            sb.AppendLine("    getResult(); ");
            sb.AppendLine("}");

            sb.AppendLine("function getResult()");
            sb.AppendLine("{");
            sb.AppendLine("    var dvs = document.getElementsByTagName(\"div\");");
            sb.AppendLine("    var rs = \"\";");
            sb.AppendLine("    for(var i=0; i<dvs.length; i++) {");
            sb.AppendLine("        if(dvs[i].className==\"xb\") rs += ((dvs[i].innerText.length==1) ? (\"脉\" + dvs[i].innerText) : dvs[i].innerText) + \"；\";");
            sb.AppendLine("    }");
            sb.AppendLine("    document.getElementById(\"result\").value = 'symptom://'+ rs;");
            sb.AppendLine("}");

            sb.AppendLine("function P(obj) ");
            sb.AppendLine("{ ");
            // P toggles a tile between xa and xb and refreshes the result, so the hidden field
            // always matches the current selection.
            sb.AppendLine("    obj.className = (obj.className==\"xa\") ? \"xb\" : \"xa\"; ");
            sb.AppendLine("    getResult(); ");
            sb.AppendLine("}");

            sb.AppendLine("</script>");
            sb.AppendLine("</center>");
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");
           
            return sb.ToString();
        }

        /// <summary>
        /// Builds the symptom table. It starts with a breadcrumb, an instruction row and the gender
        /// radios, then writes one row per group of consecutive records. Each row holds a label
        /// cell and a cell of tiles sorted by descending Frequency. Records of 内科 and 妇科 are
        /// grouped by their normalized Body, and all other records by Department. Tile order
        /// reflects Frequency as it stands, so this method should be called after XSyndrome has
        /// counted.
        /// </summary>
        public static string HtmlContent()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<style>* { font-size:21px;line-height:31px;font-family:仿宋; }</style>");
    
            sb.AppendLine("<div style=\"width:" + XBase.PageSize + "px;line-height:35px;text-align:left;\">");
            sb.AppendLine("<div style=\"height:55px;text-align:left;\">");
            sb.AppendLine("<a href=\"javascript:void(0)\" onclick=\"document.getElementById('result').value='home://';\">首页</a> &gt; ");
            sb.AppendLine("辨证");
            sb.AppendLine("</div>");
            sb.AppendLine("<table width='100%' border='1' bordercolor='#AAAAAA'>");

            sb.AppendLine("<tr>");
            sb.AppendLine("<td colspan=\"2\" style=\"width:120px;text-align:center;padding-bottom:10px;text-align:right;\"></td>");
            sb.AppendLine("<td style=\"padding-bottom:10px;text-align:left;\">");
            sb.AppendLine("准备：请选择 4～10 症状（最好有舌诊，脉象），中医之星&copy;可推理出“证候”结论，<br>");
            sb.AppendLine("结果：给出证候推演图、证候分析、方剂、常用中药、预防及预后信息，供您抉择。<br>");
            sb.AppendLine("解释：如果某个症状不太了解，移动鼠标到该症状并停留，可显示专业的解释文字。");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");

            sb.AppendLine("<tr>");
            sb.AppendLine("<td colspan=\"2\" style=\"width:120px;text-align:center;padding-bottom:10px;text-align:right;\">性别：</td>");
            sb.AppendLine("<td style=\"padding-bottom:10px;text-align:left;\">");
            sb.AppendLine("<input type=\"radio\" id=\"gender\" name=\"gender\" value=\"男子\" onclick=\"K(this)\">男子");
            sb.AppendLine("<input type=\"radio\" id=\"gender\" name=\"gender\" value=\"妇女\" onclick=\"K(this)\">妇女 | ");
            sb.AppendLine("<input type=\"radio\" id=\"gender\" name=\"gender\" value=\"小儿\" onclick=\"K(this)\">小儿");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");

            // Tiles of the group being built. The list is flushed and cleared whenever the group
            // key changes.
            List<SymptomInfo> list = new List<SymptomInfo>();

            // Key of the open group: a normalized Body for 内科 and 妇科 records, a Department for the
            // others. It starts empty, so the first record opens a row without closing a previous
            // one.
            string orgMark = "";

            // Count of 内科 groups so far. It decides where the department cell and the hidden 男子
            // row go.
            int nCounter = 0;
            // Count of 妇科 groups so far. It numbers the hidden female rows from 1.
            int nCounterFemale = 0;

            foreach (SymptomInfo syx in Items)
            {
                // Normalizes Body in place on the shared record: '；' becomes a space, the ends are
                // trimmed, then every space becomes '.'. For example, '头面；眼' becomes '头面.眼'.
                // Running this again gives the same text.
                syx.Body = syx.Body.Replace("；", " ").Trim().Replace(" ", ".");

                if (syx.Department == "内科" || syx.Department == "妇科")
                {
                    // A new body key closes the previous group before this record's row is opened.
                    if (syx.Body != orgMark)
                    {
                        if (orgMark.Length > 0)
                        {
                            if (list.Count > 0)
                            {
                                // Puts the finished group's most frequently cited symptoms first.
                                // List.Sort is not stable, so equal counts may come out in any
                                // order.
                                list.Sort(delegate(SymptomInfo a, SymptomInfo b)
                                {
                                    return Comparer<int>.Default.Compare(b.Frequency, a.Frequency);
                                });

                                foreach (SymptomInfo item in list)
                                {
                                    // Each tile shows Name, uses Comment as its hover text and
                                    // calls P on click.
                                    sb.AppendLine("<div class='xa' title=\"" + item.Comment + "\" onclick='P(this)'>" + item.Name + "</div>");
                                }

                                list.Clear();
                            }

                            sb.AppendLine("</td>");
                            sb.AppendLine("</tr>");
                        }
                        string part = syx.Body;

                        // The label is the text after the first '.', so '头面.眼' is labelled '眼'. A
                        // body without a dot is used whole.
                        if (part.Contains(".")) part = part.Substring(part.IndexOf(".") + 1);

                        if (syx.Department == "内科")
                        {
                            // The 内科 group at index 19 opens the hidden row that K shows for 男子.
                            if (nCounter == 19)
                            {
                                // 男子部位
                                sb.AppendLine("<tr id=\"people_type_male_1\" style=\"background-color:#ECECFF;display:none;\">");
                            }
                            else
                            {
                                sb.AppendLine("<tr>");
                            }

                            // The first 内科 group writes a department cell spanning 19 rows,
                            // covering groups 0 to 18. That is why group 19 uses a two-column
                            // label to fill the column.
                            if (nCounter == 0)
                            {
                                sb.AppendLine("<td style=\"width:40px;text-align:center;\" rowspan=\"19\">" + syx.Department + "</td>");
                            }

                            if (nCounter == 19)
                            {
                                sb.AppendLine("<td style=\"text-align:center;\" colspan=\"2\">" + part + "</td>");
                            }
                            else
                            {
                                sb.AppendLine("<td style=\"width:60px;text-align:center;\">" + part + "</td>");
                            }
                            nCounter++;
                        }

                        if (syx.Department == "妇科")
                        {
							// Each 妇科 group gets a hidden row: people_type_female_1, then _2 and
							// so on. The first also writes a department cell spanning five rows,
							// matching the five female rows K toggles.
							sb.AppendLine("<tr id=\"people_type_female_" + (nCounterFemale+1) + "\" style=\"background-color:#FFECEC;display:none;\">");

                            if (nCounterFemale == 0)
                            {
                                sb.AppendLine("<td style=\"width:40px;text-align:center;\" rowspan=\"5\">" + syx.Department + "</td>");
                            }

                            sb.AppendLine("<td style=\"width:60px;text-align:center;\">" + part + "</td>");
                            nCounterFemale++;
                        }

                        // Opens the tile cell. Its tiles are written when the group is flushed.
                        sb.AppendLine("<td>");

                        orgMark = syx.Body;
                    }
                }
                else
                {
                    // Other departments are grouped by Department. A change of key closes the
                    // previous group in the same way as above.
                    if (syx.Department != orgMark)
                    {
                        if (orgMark.Length > 0)
                        {
                            if (list.Count > 0)
                            {
                                list.Sort(delegate(SymptomInfo a, SymptomInfo b) {
                                    return Comparer<int>.Default.Compare(b.Frequency, a.Frequency);
                                });

                                foreach (SymptomInfo item in list)
                                {
                                    sb.AppendLine("<div class='xa' title=\"" + item.Comment + "\" onclick='P(this)'>" + item.Name + "</div>");
                                }

                                list.Clear();
                            }

                            sb.AppendLine("</td>");
                            sb.AppendLine("</tr>");
                        }

						// The 儿科 row stays hidden until K shows it for 小儿.
						if (syx.Department == "儿科")
						{
							sb.AppendLine("<tr id=\"people_type_children_1\" style=\"background-color:#FFFFEE;display:none;\">");
						}
                        else 
							sb.AppendLine("<tr>");

                        sb.AppendLine("<td colspan=\"2\" style=\"text-align:center;\">" + syx.Department + "</td>");
                        sb.AppendLine("<td>");

                        orgMark = syx.Department;
                    }
                }
                
                // The record joins the group whose row is open. Its tile is written at the next
                // key change or after the loop.
                list.Add(syx);
            }

            // Flushes the last group, which no key change has closed.
            if (list.Count > 0)
            {
                list.Sort(delegate(SymptomInfo a, SymptomInfo b)
                {
                    return Comparer<int>.Default.Compare(b.Frequency, a.Frequency);
                });

                foreach (SymptomInfo item in list)
                {
                    sb.AppendLine("<div class='xa' title=\"" + item.Comment + "\" onclick='P(this)'>" + item.Name + "</div>");
                }

                list.Clear();
            }

            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("</div>");

            return sb.ToString();
        }

        #endregion
    }
}
