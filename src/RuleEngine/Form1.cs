using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using System.Drawing;
using System.Text;

using DRAROVO.AI.RuleEngine;

namespace RuleEngine {
	/// <summary>
	/// Holds no model state of its own. Everything shown is rebuilt from the symptom string that
	/// the page sends back, and the knowledge lives in the static X* classes that Initialize fills.
	/// </summary>
	public class Form1 : Form {

		private Button button1;
		private WebBrowser webBrowser1;
		private Panel panel1;
		private Panel panel2;
		/// <summary>
		/// Polls the "result" element. It is enabled in Form1_Load, not by the designer, so the
		/// first tick, and with it the knowledge loading, comes only after the form is shown.
		/// </summary>
		private Timer timer1;

		/// <summary>
		/// Set only after all four knowledge files have loaded, so a failure partway leaves it
		/// false and the next tick tries the whole load again.
		/// </summary>
		private Boolean Initialized = false;
		private System.ComponentModel.IContainer components = null;

		public Form1() { InitializeComponent(); }

		/// <summary>
		/// The title is stamped with the version and the current local time in the "G" (general
		/// date/time) format. Docking must come before the Form1_Resize call, so the button is
		/// centred against the final bottom panel width. The button starts grey with "..." so a
		/// click before Initialize finishes only brings up the help box.
		/// </summary>
		private void Form1_Load(object sender, EventArgs e) {

			this.Text = "《中医之星》" + XBase.ApplicationVersion + " 示例科技(C) HTTP://WWW.VENDOR.EXAMPLE " + DateTime.Now.ToString("G");
			panel1.Dock = DockStyle.Bottom;
			panel2.Dock = DockStyle.Fill;
			webBrowser1.Dock = DockStyle.Fill;
			Form1_Resize(sender, e);
			webBrowser1.ScriptErrorsSuppressed = true;
			webBrowser1.DocumentText = WELCOME();
			button1.Text = "...";
			button1.BackColor = Color.DarkGray;
			timer1.Enabled = true;
		}

		/// <summary>
		/// Is called from timer1_Tick rather than from Load, so the welcome page appears before the
		/// knowledge files are read. The four files are read from the Documents folder under the
		/// startup path, and the order is fixed.
		/// </summary>
		private void Initialize() {

			if (Initialized) return;

			XSymptom.Initialize(Application.StartupPath + "/Documents/症状_06.jsonx");
			XSyndrome.Initialize(Application.StartupPath + "/Documents/证候_11.jsonx");
			XDrug.Initialize(Application.StartupPath + "/Documents/中药_12.jsonx");
			XPrinciple.Initialize(Application.StartupPath + "/Documents/治则_01.jsonx");

			Initialized = true;

			// The caption "开始" is the state that button1_Click and timer1_Tick compare against.
			// Setting it last means the button only offers the symptom page once the data exists.
			button1.BackColor = Color.OrangeRed;
			button1.Text = "开始";
		}


		/// <summary>
		/// Switches on the button caption, which timer1_Tick keeps up to date.
		/// </summary>
		private void button1_Click(object sender, EventArgs e) {

			if (button1.Text == "开始") {

				webBrowser1.DocumentText = XSymptom.Htmlpage();

			} else if (button1.Text == "辨证") { // ****************** 开始辨证 ******************

				// Without a "result" element (for example while the welcome page is shown) the
				// click does nothing.
				if (webBrowser1.Document.GetElementById("result") != null) {

					String reaction = webBrowser1.Document.GetElementById("result").GetAttribute("value");

					String[] tmp = reaction.Replace("symptom://", "").Replace("syndrome://", "")
						.Split(new Char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);

					String symptom = tmp[0];

					// Runs inference on every selected symptom and resets the button so the next
					// click goes back to the picker.
					webBrowser1.DocumentText = BianZheng(symptom);

					button1.Text = "开始";
					button1.BackColor = Color.OrangeRed;
				}

			} else

				MessageBox.Show("中医之星©(" + XBase.ApplicationVersion + ")友情提示：\n\n请选择 4～10 个症状（最好有舌象，脉象），中医之星©可推理出“证候”结论。\n"
					+ "另有：“推理路径图”、证候分析、方剂、常用中药、预防及预后提示！\n中医之星©超乎你的想象！\n\n"
					+ "示例科技\nHTTP://WWW.VENDOR.EXAMPLE");

		}

		/// <summary>
		/// Runs on every tick, so each branch below acts on whatever value the page currently
		/// holds. The value changes when the page writes it or when the document is replaced; an
		/// outside address is cleared before it is navigated to, so a slow load is not restarted.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e) {

			if (!Initialized) Initialize();

			// The document can be null while a new DocumentText is still loading, and the welcome
			// page has no "result" element, so both cases skip the rest of the tick.
			if (webBrowser1.Document == null) return;
			if (webBrowser1.Document.GetElementById("result") == null) return;

			String rs = webBrowser1.Document.GetElementById("result").GetAttribute("value");

			// An empty value means nothing is selected yet. If the "content" container lost its
			// markup, it is filled again from XSymptom, and the button drops back to the grey help
			// state.
			if (rs.Length < 1) {

				if (webBrowser1.Document.GetElementById("content") != null) {

					if (webBrowser1.Document.GetElementById("content").InnerHtml == null) { // *********再次装入
						webBrowser1.Document.GetElementById("content").InnerHtml = XSymptom.HtmlContent();
					}

					button1.Text = "...";
					button1.BackColor = Color.DarkGray;
				}

				return;
			} else if (rs.StartsWith("http://")) {

				webBrowser1.Document.GetElementById("result").SetAttribute("value", "");
				webBrowser1.Navigate(rs);

				button1.Text = "开始";
				button1.BackColor = Color.OrangeRed;

				this.Text = "《中医之星》" + XBase.ApplicationVersion + " 示例科技(C) HTTP://WWW.VENDOR.EXAMPLE " + DateTime.Now.ToString("G") + " home page";

			} else if (rs.StartsWith("home://")) {

				webBrowser1.DocumentText = WELCOME();

				button1.Text = "开始";
				button1.BackColor = Color.OrangeRed;

				this.Text = "《中医之星》" + XBase.ApplicationVersion + " 示例科技(C) HTTP://WWW.VENDOR.EXAMPLE " + DateTime.Now.ToString("G") + " welcome";

			} else if (rs.StartsWith("drug://")) {

				DrugInfo drug = XDrug.Find(rs.Replace("drug://", ""));

				webBrowser1.DocumentText = drug.Show();

				button1.Text = "开始";
				button1.BackColor = Color.OrangeRed;

				this.Text = "《中医之星》" + XBase.ApplicationVersion + " 示例科技(C) HTTP://WWW.VENDOR.EXAMPLE " + DateTime.Now.ToString("G") + " " + drug.Name;

			} else if (rs.StartsWith("symptom://") || rs.StartsWith("syndrome://")) {

				rs = rs.Replace("symptom://", "").Replace("syndrome://", "");

				// A bare prefix with no symptoms is ignored.
				if (rs.Length < 1) return;

				String[] tmp = rs.Split(new Char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);

				String symptom = tmp[0];
				String syndrome = tmp.Length > 1 ? tmp[1] : "";

				// A syndrome name after '&' comes only from the "点击阅读细节..." links in BianZheng, so
				// the same symptoms are shown again with that one syndrome in detail.
				if (syndrome.Length > 0) {

					webBrowser1.DocumentText = XiJie(symptom, syndrome);

					button1.Text = "开始";
					button1.BackColor = Color.OrangeRed;

					this.Text = "《中医之星》" + XBase.ApplicationVersion + " 示例科技(C) HTTP://WWW.VENDOR.EXAMPLE " + DateTime.Now.ToString("G") + " " + symptom + " " + syndrome;

				} else {

					// Counts the selected symptoms, for example "A；B；C；D" gives 4. Four is the
					// minimum before the button offers "辨证".
					String[] syms = rs.Replace("symptom://", "").Split(new Char[] { '；' }, StringSplitOptions.RemoveEmptyEntries);

					if (syms.Length >= 4) {

						button1.Text = "辨证";
						button1.BackColor = Color.OrangeRed;

						// The trailing '?' is added only by the "辨证" breadcrumb in XiJie. It is
						// stripped before parsing, and inference runs without waiting for a click.
						if (rs.EndsWith("?")) {
							webBrowser1.DocumentText = BianZheng(symptom.Replace("?", ""));

							button1.Text = "开始";
							button1.BackColor = Color.OrangeRed;

							this.Text = "《中医之星》" + XBase.ApplicationVersion + " 示例科技(C) HTTP://WWW.VENDOR.EXAMPLE " + DateTime.Now.ToString("G") + " " + symptom.Replace("?", "");

						}
					} else if (tmp.Length > 1) { // 用户选择分析图 ...

						button1.Text = "开始";
						button1.BackColor = Color.OrangeRed;

					} else {
						// With fewer than four symptoms the button stays grey, and a click shows
						// the help box asking for 4 to 10 symptoms.
						button1.Text = "...";
						button1.BackColor = Color.DarkGray;
					}
				}
			}
		}


		/// <summary>
		/// Turns each symptom into a rule "Rn: Xn 有 symptom", numbered from 1 in selection order,
		/// and passes the list to XFact.OptimizationSecond, which returns weighted candidate
		/// points. It then writes a ranked table of up to three syndromes per type, a tab bar, and
		/// one reasoning graph per listed name. The tabs and graphs stay paired only because both
		/// are produced from the same names list in the same order.
		/// </summary>
		private String BianZheng(string symptom) {

			String[] tmp = symptom.Split(new Char[] { '；' }, StringSplitOptions.RemoveEmptyEntries);

			List<RuleInfo> rules = new List<RuleInfo>();
			VarInfo[] vars = new VarInfo[tmp.Length];

			for (int i = 1; i <= tmp.Length; i++) {
				vars[i - 1] = new VarInfo("X" + i, "");
				rules.Add(new RuleInfo("R" + i, vars[i - 1], "有", tmp[i - 1]));
			}

			StringBuilder sb = new StringBuilder();

			sb.Append(XBase.HEAD(""));

			// Each point carries a Type (1 or 2, matching the two table sections labelled 八纲 and
			// 脏腑) plus a FactName and a Weight. The loops below use Weight as a fraction where 1.0
			// is 100%.
			List<PointInfo> points = XFact.OptimizationSecond(rules);

			// Six colours indexed by (type-1)*3 + (rank-1), so type 2 rank 3 uses index 5. The
			// rank cap j < 4 keeps the index inside the array.
			String[] cls = "#FF0000 #0000FF #00CC00 #FF0000 #0000FF #00CC00".Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

			sb.AppendLine("<div style=\"height:55px;text-align:left;\">");
			sb.AppendLine("<a href=\"javascript:void(0)\" onclick=\"document.getElementById('result').value='home://';\">首页</a> &gt; ");
			sb.AppendLine("辨证");
			sb.AppendLine("</div>");

			sb.AppendLine("<center>");
			sb.AppendLine("<font color=red><b>仅供参考！参考！非医家切不可作为诊断依据！切不可自行用药！就医，为唯一正道！</b></font><br><br>");
			sb.AppendLine("<font style=\"font-size:35px;font-weight:bold;\">中医之星&copy;证候推演图与辨证结论</font><br>");
			sb.AppendLine("</center>");
			sb.AppendLine("<br>");
			sb.AppendLine("症状：" + symptom + "<br>");
			sb.AppendLine("<table width='100%' border='1' bordercolor='#666699'>");

			List<String> names = new List<String>();
			// Makes one pass per type over all points, in the order XFact returned them, and takes
			// the first three that resolve to a known syndrome. Those become ranks 1, 2 and 3.
			for (int i = 1; i <= 2; i++) {
				int j = 1;
				int k = 0;
				while (k < points.Count && j < 4) {
					if (points[k].Type == i) {
						SyndromeInfo si = XSyndrome.Find(points[k].FactName);
						// A FactName that XSyndrome cannot resolve still gets a tab and a graph
						// under a '#' prefix, but it gets no table row and does not use up one of
						// the three ranks.
						if (si == null) {
							names.Add("#" + points[k].FactName);
							k++;
							continue;
						} else
							names.Add(si.Name);
						sb.AppendLine("<tr>");
						if (i == 1 && j == 1) {
							sb.AppendLine("<td rowspan=3 style=\"white-space:nowrap;\">八<br>纲<br>辨<br>证</td>");
						}
						if (i == 2 && j == 1) {
							sb.AppendLine("<td rowspan=3 style=\"white-space:nowrap;\">脏<br>腑<br>辨<br>证</td>");
						}
						sb.AppendLine("<td>" + j + "</td>");
						// The pie shows the weight truncated to a whole percent, so a weight of
						// 0.736 draws and labels 73%. The pie colour is red, blue or green by
						// rank.
						Bitmap pie = ShapeImage.PercentPie((int)(points[k].Weight * 100), (j == 1 ? Color.Red : (j == 2 ? Color.Blue : Color.Green)), 64);
						sb.AppendLine("<td><img src=\"data:image/png;base64," +
							ShapeImage.ImageToBase64(pie) +
							"\" style=\"cursor:pointer;\" title=\"可能性为：" + (int)(points[k].Weight * 100) + "%\"></td>");
						pie.Dispose();
						sb.AppendLine("<td style=\"text-align:left;\"><u>证候</u>：<b><font style=\"color:" + cls[(i - 1) * 3 + (j - 1)] + "\">" + si.Name + "</font></b> ");
						if (si.Alias.Length > 0)
							sb.AppendLine(" （" + si.Alias + "） ");
						sb.AppendLine("<br>");
						if (si.Comment.Length > 0)
							sb.AppendLine("<u>说明</u>：" + si.Comment + "<br>");
						if (si.Pathogeny.Length > 0)
							sb.AppendLine("<u>病因</u>：" + si.Pathogeny + "<br>");
						if (si.Treatment.Length > 0)
							sb.AppendLine("<u>治则</u>：" + si.Treatment + "<br>");
						if (si.Prescription.Length > 0)
							sb.AppendLine("<u>方剂</u>：" + si.Prescription + "<br>");
						if (i == 1)
							sb.AppendLine("<div style=\"text-align:right;padding-top:10px;\"><a href=\"javascript:void(0)\" onclick=\"document.getElementById('result').value='syndrome://" + symptom + "&" + si.Name + "';\">点击阅读细节...</a></div>");
						sb.AppendLine("</td>");
						sb.AppendLine("</tr>");
						j++;
					}
					k++;
				}
			}
			sb.AppendLine("</table>");
			sb.AppendLine("<br>");

			sb.AppendLine("<style>");
			sb.AppendLine(".fxa { float:left;width:140px;height:35px;line-height:35px;cursor:pointer;border:solid 1px #EEEEEE;background-color:#F0F0F3;border-radius:3px;text-align:center;font-size:12px;font-family:宋体;margin-right:5px;overflow:hidden; }");
			sb.AppendLine(".fxa:hover { float:left;width:140px;height:35px;line-height:35px;cursor:pointer;border:solid 1px #FF6701;background-color:#F0F0F3;border-radius:3px;text-align:center;font-size:12px;font-family:宋体;margin-right:5px; }");
			sb.AppendLine(".fxb { float:left;width:140px;height:35px;line-height:35px;cursor:pointer;border:solid 1px #FF6701;background-color:#FF6701;color:#FFFFFF;border-radius:3px;text-align:center;font-size:12px;font-family:宋体;margin-right:5px; }");
			sb.AppendLine("</style>");
			int n = 0;
			// Tab n calls show(n), which reveals the n-th flow_graph image below. Tabs and images
			// are written in the same order.
			foreach (String s in names) {
				sb.AppendLine("<div class=\"fxa\" name=\"dvx\" onclick=\"show(" + (n) + ");\">" + s + "</div>");
				n++;
			}

			sb.AppendLine("<div style=\"clear:both;height:1px;\"></div>");

			sb.AppendLine("<br>");
			sb.AppendLine("<div style=\"width:" + XBase.PageSize + "px;overflow:auto;\">");

			int m = 1;
			foreach (String s in names) {

				Bitmap bmp1 = ShapeImage.LogicFlow(rules, points, s);
				bmp1.Save(Application.StartupPath + "/Images/" + (m) + ".png", System.Drawing.Imaging.ImageFormat.Png);
				bmp1.Dispose();
				sb.AppendLine("<img id=\"flow_graph\" name=\"flow_graph\" src=\"file:///" + Application.StartupPath.Replace("\\", "/") + "/Images/" + (m) + ".png\" border=\"0\" style=\"display:;\">");

				m++;
			}

			sb.AppendLine("</div>");
			sb.AppendLine("<br>");

			sb.AppendLine("<div style=\"text-align:left;line-height:31px;margin-bottom:10px;color:#666699;\">");
			sb.AppendLine("结果：中医之星&copy;经八纲辨证、脏腑辨证、直觉辨证获得了证候结论。<br>");
			sb.AppendLine("医家：请综合更多信息，并依据自己的判断，选用辨证结论。治则、方剂与中药仅供参考。<br>");
			sb.AppendLine("病家：切不可将以上辨证结论作为诊断依据，自行用药治疗，以免铸成大祸。有病？就医！<br>");
			sb.AppendLine("版本：您正在使用非商业版本的中医之星&copy;。联系示例科技可获得值得信任的商业版本。<br>");
			sb.AppendLine("声明：示例科技不承诺辨证结论的完全准确性，辨证结论仅供参考。<br>");
			sb.AppendLine("</div>");

			sb.AppendLine("<script language=\"javascript\">");
			// Hides every graph and unmarks every tab, then shows and highlights the one at idx.
			// The call show(0) right after selects the first tab when the page loads.
			sb.AppendLine("function show(idx) { ");
			sb.AppendLine("   var dv = document.getElementsByName('flow_graph'); ");
			sb.AppendLine("   for(var i=0; i<dv.length; i++) dv[i].style.display='none';");
			sb.AppendLine("   dv[idx].style.display='';");
			sb.AppendLine("   var dv = document.getElementsByName('dvx'); ");
			sb.AppendLine("   for(var i=0; i<dv.length; i++) dv[i].className='fxa';");
			sb.AppendLine("   dv[idx].className='fxb';");
			sb.AppendLine("}");
			sb.AppendLine("show(0);");
			sb.AppendLine("</script>");

			sb.AppendLine(XBase.FOOT());

			return sb.ToString();

		}


		/// <summary>
		/// Builds the detail page for one syndrome. It rebuilds the same rules from the symptoms
		/// and prints every non-empty field of the syndrome entry. The graph is drawn for this
		/// syndrome alone, with null passed as points. The page carries a breadcrumb back to the
		/// ranked results and a drug() script for the herb links.
		/// </summary>
		String XiJie(String symptom, String syndrome) {

			String[] tmp = symptom.Split(new Char[] { '；' }, StringSplitOptions.RemoveEmptyEntries);

			List<RuleInfo> rules = new List<RuleInfo>();
			VarInfo[] vars = new VarInfo[tmp.Length];

			for (int i = 1; i <= tmp.Length; i++) {
				vars[i - 1] = new VarInfo("X" + i, "");
				rules.Add(new RuleInfo("R" + i, vars[i - 1], "有", tmp[i - 1]));
			}

			StringBuilder sb = new StringBuilder();

			// Unlike the other pages, this one passes the symptom string to XBase.HEAD.
			sb.Append(XBase.HEAD(symptom));

			sb.AppendLine("<div style=\"height:55px;text-align:left;\">");
			sb.AppendLine("<a href=\"javascript:void(0)\" onclick=\"document.getElementById('result').value='home://';\">首页</a> &gt; ");
			// The trailing '?' tells timer1_Tick to run BianZheng again at once instead of waiting
			// for the button.
			sb.AppendLine("<a href=\"javascript:void(0)\" onclick=\"document.getElementById('result').value='symptom://" + symptom + "?';\">辨证</a> &gt; 细节");
			sb.AppendLine("</div>");

			SyndromeInfo si = XSyndrome.Find(syndrome);

			sb.AppendLine("<center>");
			sb.AppendLine("<font color=red><b>仅供参考！参考！非医家切不可作为诊断依据！切不可自行用药！就医，为唯一正道！</b></font><br><br>");
			sb.AppendLine("中医之星&copy;证候详情及其推演图<br>");
			sb.AppendLine("<font style=\"font-size:35px;font-weight:bold;\">" + si.Name + "</font><br>");
			sb.AppendLine("</center>");
			sb.AppendLine("<br>");

			if (si.Alias.Length > 0) sb.AppendLine("<br><b><u>别名</u></b>：" + si.Alias + "<br>");
			if (si.Comment.Length > 0) sb.AppendLine("<br><b><u>说明</u></b>：" + si.Comment + "<br>");
			if (si.Pathogeny.Length > 0) sb.AppendLine("<br><b><u>病因</u></b>：" + si.Pathogeny + "<br>");
			if (si.Reference.Length > 0) sb.AppendLine("<br><b><u>参考</u></b>：" + si.Reference + "<br>");
			if (si.Transfer.Length > 0) sb.AppendLine("<br><b><u>转归</u></b>：" + si.Transfer + "<br>");
			// Expands the treatment principles into lines of clickable herb names.
			if (si.Treatment.Length > 0)
				sb.AppendLine("<br><b><u>治则与中药</u></b>：" + Madicines4Treatement(si.Treatment) ?? "");
			if (si.Prescription.Length > 0) sb.AppendLine("<br><b><u>参考方剂</u></b>：" + si.Prescription + "<br>");
			if (si.Medicines.Length > 0) sb.AppendLine("<br><b><u>参考中药</u></b>：" + si.Medicines + "<br>");
			if (si.Acupuncture.Length > 0) sb.AppendLine("<br><b><u>针灸</u></b>：" + si.Acupuncture + "<br>");
			if (si.Prevention.Length > 0) sb.AppendLine("<br><b><u>预防</u></b>：" + si.Prevention + "<br>");

			sb.AppendLine("<br>");
			sb.AppendLine("症状：" + symptom + "<br>");
			sb.AppendLine("<div style=\"width:" + XBase.PageSize + "px;overflow:auto;\">");

			Bitmap bmp2 = ShapeImage.LogicFlow(rules, null, si.Name);
			// The single graph always goes to 0.png, separate from BianZheng's 1.png and up.
			bmp2.Save(Application.StartupPath + "/Images/0.png", System.Drawing.Imaging.ImageFormat.Png);
			bmp2.Dispose();
			sb.AppendLine("<img id=\"flow_graph\" name=\"flow_graph\" src=\"file:///" + Application.StartupPath.Replace("\\", "/") + "/Images/0.png\" border=\"0\" style=\"display:;\">");

			sb.AppendLine("</div>");
			sb.AppendLine("<br>");

			sb.AppendLine("<div style=\"text-align:left;line-height:31px;margin-bottom:10px;color:#666699;\">");
			sb.AppendLine("结果：中医之星&copy;经八纲辨证、脏腑辨证、直觉辨证获得了证候结论。<br>");
			sb.AppendLine("医家：请综合更多信息，并依据自己的判断，选用辨证结论。治则、方剂与中药仅供参考。<br>");
			sb.AppendLine("病家：切不可将以上辨证结论作为诊断依据，自行用药治疗，以免铸成大祸。有病？就医！<br>");
			sb.AppendLine("版本：您正在使用非商业版本的中医之星&copy;。从示例科技可获得值得信任的商业版本。<br>");
			sb.AppendLine("声明：示例科技不承诺辨证结论的完全准确性，辨证结论仅供参考。<br>");
			sb.AppendLine("</div>");

			sb.AppendLine("<script language='javascript'>");
			sb.AppendLine("function drug(n) { document.getElementById('result').value='drug://' + n; }");
			sb.AppendLine("</script>");

			sb.AppendLine(XBase.FOOT());

			return sb.ToString();
		}


		/// <summary>
		/// Splits the treatment text at '；' and asks XDrug.FindFunction for the herbs under each
		/// principle. Principles with no herbs are left out. Each kept one becomes a bold heading
		/// followed by links that call drug('name').
		/// </summary>
		private string Madicines4Treatement(string t) {

			StringBuilder sb = new StringBuilder();

			sb.AppendLine("<br>");

			String[] tmp = t.Split(new Char[] { '；' }, StringSplitOptions.RemoveEmptyEntries);

			foreach (String principle in tmp){

				List<String> drugs = XDrug.FindFunction(principle);

				if (drugs.Count > 0){

					sb.AppendLine("<b>" + principle + "</b> -- ");

					int i=0;

					foreach (String drug in drugs){

						// The first five herbs of a principle always appear. Later ones appear
						// only when XBase.Rand(10) returns more than 5, so the list beyond five
						// can differ between renders.
						if (XBase.Rand(10) > 5 || i<5) {
							sb.AppendLine("<a href=\"javascript:void(0)\" onclick=\"drug('" + drug + "')\">" + drug + "</a> ");
						}

						i++;
					}

					sb.AppendLine("<br>");
				}
			}

			return sb.ToString();
		}


		/// <summary>
		/// Centres the button in the bottom panel. It is also called once from Form1_Load after
		/// docking.
		/// </summary>
		private void Form1_Resize(object sender, EventArgs e) {
			button1.Left = panel1.Width / 2 - button1.Width / 2;
		}

		private String WELCOME() {

			StringBuilder sb = new StringBuilder();

sb.Append(XBase.HEAD(""));
sb.AppendLine("<center>");
sb.AppendLine("<font style=\"font-size:35px;font-weight:bold;\">中医之星</font>&copy;<br>");
sb.AppendLine("示例科技<br>");
sb.AppendLine("</center>");
sb.AppendLine("<br>");

sb.AppendLine("　　若夫寰宇浩瀚，繁复混沌，实则不过阴阳之别，宏微之分。纵观人文正史，中医秉宏观之理，持微观之技，抵瘟疫巨灾，祐吾族千年。中医若属无根之木，岂能撑华夏屹立东方哉？<br>");
sb.AppendLine("　　然，今世快消盛行，世人苦求精致个人生活，凡事聚微思慎，病家医家专家偏于纠结疡病纤毫，强求快捷疗效，弃证候辨证之法，忘治病求本之训，故医效不桴鼓，疡病鲜根治。<br>");
sb.AppendLine("　　再有网游，其毒超瘰疬疫疠，陷少年不拔之瘾，摧玩家日落身躯。荣耀过后，王者莫不受伤，视力颈椎心智纷纷中伤。玩者视瞻昏渺，脊椎强化，身如残柳败絮，心如瀣坑破壁，甚者身败财绝。难不知，纵使戏中荣耀无限，日子不照样苦逼乎？君不见，屡有玩家因沉迷而早逝，见诸报闻耶？人之贵，命乎！财乎！游商多无良，玩者需自智。古训云：为人子女不学医是为不孝，为人父母不学医是为不慈。倘若君有闲，有钱，有知，何不弃游学医，助人爱亲也。<br>");
sb.AppendLine("　　病家之脉之象，即使良工上医，尚且难以决断。怎乃街巷康体素人，脉证偏异微弱细小，敢是下工俗医可轻易辨证决断乎？无辨证，何来治则？何以针砭？何予汤药？可叹，泱泱大国，神医遍地，养生盛行，参斛芝草，弗辨何证，概入肚腩，无知人诳无知人也。又有智者，五十六十，尚可为国效力为民谋智之年，便已然看破红尘，或佛或祖，或山或水，或素或斋，殊不知“胸怀大志，砥砺力行”方为养生延命之真理乎？<br>");
sb.AppendLine("　　曰：商学多阴证，工农多阳证；少小多表证，老弱多里证；市民多寒证，乡亲多热证；蜗居多虚证，外工多实证。然阴阳表里，寒热虚实，诸多纲要，岂能一一分列，简单抉择？凡病症，莫不兼乱杂混，假真难辨也。尤疑难杂症，医家往往一筹莫展，况冥冥病家乎？<br>");
sb.AppendLine("　　盖，人当学医，医当辨证。然余苦读医书无数，终究不过似懂非懂。中医书籍，洒洒洋洋，巨著百万，何日方可透彻？思虑良久，叹曰：概良医上工，既需超人记忆，又需非凡逻辑，世之良医万人无出也。况神医哉？<br>");
sb.AppendLine("　　幸遇当今飞跃科技，广博资讯，得以藉电脑之海量记忆，凭中医之点滴积累，重八纲脏腑辨证之理，著此中医之星&copy;软件，希冀助医工长进，病家长知，协和共治耶。<br>");
sb.AppendLine("　　软件之基：依体系化，标识化构建知识之层次型产生式表示。知识乃中医之星&copy;之强筋健肌也。曰：无知识，不智能。<br>");
sb.AppendLine("　　软件之框：世之人工智能，善数据挖掘统计过滤，炫以为艺。中医之星&copy;以RETE算法为基，多维推理为柱，模糊推理为梁，初探中医推理之秘。曰：无推理，非智能。<br>");
sb.AppendLine("　　软件之心：中医之星&copy;不落窠臼，按模糊推理，构层次推理，苦苦追寻“治病求本”之略，终依直觉推理稍逮进展，窃以为得意之作。<br>");
sb.AppendLine("　　中医之星&copy;内核极深奥，用法颇浅易。凡夫俗子，医工学者，均可免资使用。唯校院所商，若需高版软件，请恰示例科技。中医之星&copy;证候辨证结论，虽严格依据原则推理无误，然须切记，因症状真假难辨，深浅不同，主次混淆，无论医家或病家切不可仅仅依次为准，随意汤药。<br>");
sb.AppendLine("　　呜呼！纵使难上又难，不啻心决志坚，中医之星&copy;必将日益精进，直达梦想之巅。<br>");
sb.AppendLine("<br>");
sb.AppendLine("<br>");
sb.AppendLine("<hr>");
sb.AppendLine("<br>");
sb.AppendLine("<br>");
sb.AppendLine("　　《中医之星》是示例科技研制的计算机辅助中医症候辨证系统，属于中医专家系统范畴。《中医之星》用于帮助中医学者、中医医师、中医爱好者、中医研究者依据“四诊”获得的症状信息，由基本知识推理机（RETE算法）、模糊推理机、多维推理机和直觉推理机组成的推理引擎，获得证候的诊断结论。《中医之星》还提供直观的“证候推演图”，可详细显示证候辨证的推理路径。《中医之星》可显示适合证候的治则与推荐方剂。《中医之星》提供全面的中药与饮片信息。软件分为“个人版”与“院校版”。“个人版”为适合单机使用的，以应用程序方式提供的版本。“院校版”为安装于服务器，以browser/server（浏览器/服务器）模式提供辨证辅助的高级版本。<br>");
sb.AppendLine("　　怎么依据成百上千的症状表现，推理出对应的证候？一般的推理机可以解决一些问题，但又远远不够。因为，症状的描述未必准确，证候也未必全部出现相应的症状，因此需要“模糊推理”。然而，某些辨证，实际上并不能仅仅依靠“RETE推理算法”和“模糊推理”，只有“直觉推理”才能比较好地解决这些核心的问题。中医之星&copy;是基于坚实的、体系化的中医知识，整合“RETE推理算法”、“模糊推理”、“直觉推理”而开发的，适合进行中医证候辨证的专家系统。中医之星&copy;软件研发，让我们深刻体会到了专家系统之难，难在中医知识的积累，难在中医知识的标识化整理。中医之星&copy;既可以单机运行，也可以安装在诊所、医院或研究所的服务器上成为“中医辅助辨证系统”（限院校版本）。<br>");
sb.AppendLine("<br>");

sb.AppendLine("<table width='100%' border=1 bordercolor='#EEEEEE' style='border-collapse:collapse;'>");
sb.AppendLine("<tr style='background-color:#EEEEFF;'>");
sb.AppendLine("<td colspan='2'>功能</td>");
sb.AppendLine("<td>个人版</td>");
sb.AppendLine("<td>院校版</td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td rowspan='2' style='text-align:left;'>01. 诊断引擎</td>");
sb.AppendLine("<td style='text-align:left;'>基础诊断引擎<br>（RETE；模糊推理；多维推理；）</td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("<td class='yes'></td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td style='text-align:left;'>高级诊断引擎<br>（RETE；模糊推理；多维推理；直觉推理；）</td>");
sb.AppendLine("<td class='no'></td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td rowspan='2' style='text-align:left;'>02. 中医知识库</td>");
sb.AppendLine("<td style='text-align:left;'>基础知识库；</td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("<td class='yes'></td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td style='text-align:left;'>高级知识库（中医专家知识库）；</td>");
sb.AppendLine("<td class='no'></td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td rowspan='2' style='text-align:left;'>03. 中药方剂库</td>");
sb.AppendLine("<td style='text-align:left;'>基础方剂库；</td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("<td class='no'></td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td style='text-align:left;'>高级方剂库（方剂学知识库）；</td>");
sb.AppendLine("<td class='no'></td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td rowspan='2' style='text-align:left;'>04. 中药知识库</td>");
sb.AppendLine("<td style='text-align:left;'>基础中药知识库；</td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("<td class='yes'></td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td style='text-align:left;'>高级中药知识库（中药学知识库）；</td>");
sb.AppendLine("<td class='no'></td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td colspan='2' style='text-align:left;'>05. 治则匹配殷勤</td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td colspan='2' style='text-align:left;'>06. 智能（辅助）组方</td>");
sb.AppendLine("<td class='no'>✘</td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td colspan='2' style='text-align:left;'>07. 超级全文搜索<br>（中医古籍900册；海量中医古籍PDF；）</td>");
sb.AppendLine("<td class='no'>✘</td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td colspan='2' style='text-align:left;'>08. 中医诊疗档案管理</td>");
sb.AppendLine("<td class='no'>✘</td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td colspan='2' style='text-align:left;'>09. 问诊、辨证训练（学习、积分、评价）</td>");
sb.AppendLine("<td class='no'>✘</td>");
sb.AppendLine("<td class='yes'>✔</td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td colspan='2' style='text-align:left;'>10. 使用模式</td>");
sb.AppendLine("<td>单机<font class='mark'>①</font></td>");
sb.AppendLine("<td>浏览器<font class='mark'>②</font>/服务器<font class='mark'>③</font></td>");
sb.AppendLine("</tr>");
sb.AppendLine("<tr>");
sb.AppendLine("<td colspan='2' style='text-align:left;'>11. 费用</td>");
sb.AppendLine("<td>免费</td>");
sb.AppendLine("<td>商洽</td>");
sb.AppendLine("</tr>");
sb.AppendLine("</table>");

sb.AppendLine("<br>");
sb.AppendLine("　　①：Windows XP/7/8/10（Microsoft Frameworks.NET 2.0及以上）；<br>");
sb.AppendLine("　　②：Microsoft Edge，Microsoft IE，Google Chrome，Firefox，...；<br>");
sb.AppendLine("　　③：Windows Server 2003(IIS 6.0)及以后版本。Microsoft Frameworks.NET 2.0及以上。<br>");
sb.AppendLine("　　示例科技特别致力于专家系统（EXPERT SYSTEM）的研究与实现。<br>");
sb.AppendLine("　　<a href=\"javascript:void(0)\" onclick=\"document.getElementById('result').value='http://www.vendor.example';\">http://www.vendor.example</a><br>");
sb.AppendLine("<br>");
sb.AppendLine("<br>");
sb.AppendLine("<hr>");
sb.AppendLine("<br>");
sb.AppendLine("<br>");
sb.AppendLine("<center>");
sb.AppendLine("<font style=\"font-size:35px;font-weight:bold;\">大医精诚</font><br>");
sb.AppendLine("唐·孙思邈<br>");
sb.AppendLine("</center>");
sb.AppendLine("<br>");
sb.AppendLine("　　若张湛曰：「夫经方之难精，由来尚矣。」今病有内同而外异，亦有内异而外同，故五脏六腑之盈虚，血脉荣卫之通塞，固非耳目之所察，必先诊候以审之。而寸口关尺，有浮沉弦紧之乱；俞穴渗注，有高下浅深之差；肌肤筋骨，有厚薄刚柔之异。唯用心精微者，始可与言於兹矣。今以至精至微之事，求之於至麤至浅之思，其不殆哉！若盈而益之，虚而损之，通而彻之，塞而壅之，寒而冷之，热而温之，是重加其疾，而望其生，吾见其死矣。故医方卜筮，艺能之难精者也，既非神授，何以得其幽微？世有愚者，读方三年，便谓天下无病可治；及治病三年，乃知天下无方可用。故学者必须博极医源，精勤不倦，不得道听途说，而言医道已了，深自误哉！<br>");
sb.AppendLine("　　凡大医治病，必当安神定志，无欲无求。先发大慈恻隐之心，誓愿普救含灵之苦。若有疾厄来求救者，不得问其贵贱贫富，长幼妍蚩，怨亲善友，华夷愚智，普同一等，皆如至亲之想；亦不得瞻前顾後，自虑吉凶，护惜身命。见彼苦恼，若己有之，深心凄怆。勿避嶮巇、昼夜、寒暑、饥渴、疲劳，一心赴救，无作功夫形迹之心。如此可为苍生大医，反此则是含灵巨贼。自古名贤治病，多用生命以济危急，虽曰贱畜贵人，至於爱命，人畜一也。损彼益己，物情同患，况於人乎！夫杀生求生，去生更远。吾今此方所以不用生命为药者，良由此也。其蟅虫、水蛭之属，市有先死者，则市而用之，不在此例。只如鸡卵一物，以其混沌未分，必有大段要急之处，不得已隐忍而用之。能不用者，斯为大哲，亦所不及也。其有患疮痍、下痢、臭秽不可瞻视，人所恶见者，但发惭愧、凄怜、忧恤之意，不得起一念蔕芥之心。是吾之志也。<br>");
sb.AppendLine("　　夫大医之体，欲得澄神内视，望之俨然，宽裕汪汪，不皎不昧。省病诊疾，至意深心，详察形候，纤毫勿失，处判针药，无得参差。虽曰病宜速救，要须临事不惑。唯当审谛覃思，不得於性命之上，率尔自逞俊快，邀射名誉，甚不仁矣！又到病家，纵绮罗满目，勿左右顾眄；丝竹凑耳，无得似有所娱；珍馐迭荐，食如无味；醽醁兼陈，看有若无。所以尔者，夫壹人向隅，满堂不乐，而况病人苦楚，不离斯须；而医者安然懽娱，傲然自得，兹乃人神之所共耻，至人之所不为。斯盖医之本意也。<br>");
sb.AppendLine("　　夫为医之法，不多语调笑，谈谑諠譁，道说是非，议论人物，衒燿声名，訾毁诸医，自矜己德；偶然治差一病，则昂头戴面，而有自许之貌，谓天下无双。此医人之膏肓！<br>");
sb.AppendLine("　　所以医人不得恃己所长，专心经略财物，但作救苦之心，於冥运道中，自感多福者耳。又不得以彼富贵，处以珍贵之药，令彼难求，自衒功能，谅非忠恕之道。志存救济，故亦曲碎论之，学者不可耻言之鄙俚也。<br>");
sb.AppendLine("<br>");
sb.AppendLine("<br>");
sb.AppendLine("<hr>");
sb.AppendLine("<br>");
sb.AppendLine("<br>");
sb.AppendLine("<center>");
sb.AppendLine("<font style=\"font-size:35px;font-weight:bold;\">后记</font><br>");
sb.AppendLine("示例科技<br>");
sb.AppendLine("</center>");
sb.AppendLine("<br>");
sb.AppendLine("　　《中医之星》的开发重点与难点集中在中医知识的收集整理上。<br>");
sb.AppendLine("　　《中医之星》的知识点全部来源于近千册中医古籍与现代书籍，并经研究者精心组织而成，开发者确信其正确性。《中医之星》推理机是复合型推理机，保证了数理逻辑的正确性。如果您在进行辨证或诊断时出现比较大的歧义，说明您选择的“症状”不够准确，或者没有抓住主症。<br>");
sb.AppendLine("　　《中医之星》是一种新型的辅助诊断（辨证）工具，其辨证效果与使用者中医素养直接相关。正如“干将莫邪”之类宝剑，对于良将而言是过关斩将之利器，而对于庶人来说则不如菜刀斧头。<br>");
sb.AppendLine("　　如果您是患者，请不要拿着《中医之星》的辨证结论去与医生讨论。这样做没有意义。<br>");
sb.AppendLine("　　如果您是医生，您可充分利用《中医之星》进行学习，成为您提高学术水平的工具。<br>");
sb.AppendLine("　　您可以报名参加《中医之星》培训班，必有非凡收获。<br>");

sb.AppendLine(XBase.FOOT());

			return sb.ToString();

		}


		/// <summary>
		/// Cancels any request to open a new window and loads the browser's current status text
		/// into the embedded control instead, when that text is an absolute address.
		/// </summary>
		private void webBrowser1_NewWindow(object sender, System.ComponentModel.CancelEventArgs e) {

			e.Cancel = true;

			Uri url;
			if (Uri.TryCreate(webBrowser1.StatusText, UriKind.Absolute, out url)) webBrowser1.Url = url;
		}

		/// <summary>
		/// Standard designer disposal. The components container owns timer1, so disposing it stops
		/// the polling.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The positions and sizes here are overridden at load by docking, and the
		/// timer keeps the default WinForms interval of 100 ms.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.button1 = new System.Windows.Forms.Button();
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.OrangeRed;
			this.button1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.button1.FlatAppearance.BorderSize = 0;
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button1.ForeColor = System.Drawing.Color.White;
			this.button1.Location = new System.Drawing.Point(189, 7);
			this.button1.Margin = new System.Windows.Forms.Padding(0);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(101, 36);
			this.button1.TabIndex = 0;
			this.button1.Text = "GO";
			this.button1.UseVisualStyleBackColor = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// webBrowser1
			// 
			this.webBrowser1.Location = new System.Drawing.Point(36, 43);
			this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.ScriptErrorsSuppressed = true;
			this.webBrowser1.Size = new System.Drawing.Size(392, 232);
			this.webBrowser1.TabIndex = 1;
			this.webBrowser1.NewWindow += new System.ComponentModel.CancelEventHandler(this.webBrowser1_NewWindow);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.button1);
			this.panel1.Location = new System.Drawing.Point(48, 12);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(467, 49);
			this.panel1.TabIndex = 2;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.webBrowser1);
			this.panel2.Location = new System.Drawing.Point(48, 120);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(467, 315);
			this.panel2.TabIndex = 3;
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(750, 521);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "《中医之星》示例科技 2018 C1";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Resize += new System.EventHandler(this.Form1_Resize);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
