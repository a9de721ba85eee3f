/*
 * Drives Form1 through its private handlers and page builders via reflection and checks the HTML
 * pages they return and the PNG files they write under Images. Tests in the Knowledge collection
 * share one initialized Form1 and the static knowledge tables it loaded, so a test that edits a
 * shared record has to put it back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DRAROVO.AI.RuleEngine;
using Newtonsoft.Json;
using RuleEngine;
using Xunit;

[Collection("Knowledge")]
public class FormTests
{
    /// <summary>
    /// Symptoms are separated by the full-width semicolon, with a trailing separator.
    /// </summary>
    const string Symptoms = "咳嗽；咳痰清稀；恶寒；鼻塞；脉浮；脉紧；";
    readonly Knowledge knowledge;

    public FormTests(Knowledge k)
    {
        knowledge = k;
    }

    [Fact]
    public void StartLoadsTheKnowledgeAndOffersTheButton()
    {
        using (Form1 form = new Form1())
        {
            // Calling the Load handler directly leaves the button showing "..."; one timer tick
            // later it must read "开始".
            Knowledge.Call(form, "Form1_Load", form, EventArgs.Empty);
            Assert.Equal("...", Knowledge.Button(form).Text);
            Knowledge.Call(form, "timer1_Tick", form, EventArgs.Empty);
            Assert.Equal("开始", Knowledge.Button(form).Text);
        }
        // After loading, each static table answers a lookup for a known entry.
        Assert.NotNull(XSymptom.Find("发热"));
        Assert.NotNull(XSyndrome.Find("风寒犯肺证"));
        Assert.NotNull(XDrug.Find("麻黄"));
        Assert.NotNull(XPrinciple.Find("解表"));
    }

    [Fact]
    public void SymptomPickerShowsEverySymptomAndTheGenderRows()
    {
        string page = XSymptom.Htmlpage();
        string content = XSymptom.HtmlContent();
        // Reads the symptom document straight from disk so that every record, not just a sample,
        // must appear in the picker with its comment as the tooltip.
        string file = File.ReadAllText(Path.Combine(Application.StartupPath, "Documents", "症状_06.jsonx"));
        foreach (SymptomInfo s in JsonConvert.DeserializeObject<List<SymptomInfo>>(file))
            Assert.Contains("title=\"" + s.Comment + "\" onclick='P(this)'>" + s.Name + "</div>", content);
        // Each of the seven rows must exist as a table row in the content and be referenced by its
        // quoted id in the page.
        string[] rows = { "people_type_male_1", "people_type_female_1", "people_type_female_2", "people_type_female_3",
            "people_type_female_4", "people_type_female_5", "people_type_children_1" };
        foreach (string id in rows)
        {
            Assert.Contains("<tr id=\"" + id + "\"", content);
            Assert.Contains("\"" + id + "\"", page);
        }
        Assert.Contains("id=\"result\"", page);
        Assert.Contains("rowspan=\"19\">内科", content);
        Assert.Matches("people_type_male_1[^\\n]*\\n<td[^\\n]*>男子</td>\\n<td>\\n<div[^\\n]*>阳痿</div>", content);
    }

    [Fact]
    public void HelpBoxAsksForFourSymptoms()
    {
        using (Form1 form = new Form1())
        {
            // Mono's MessageBox is a form of its own that keeps its text in msgbox_text.
            string text = null;
            // The click handler shows a modal box and blocks; the box's own message loop still
            // runs this timer, which reads the text and closes the box so the call can return.
            Timer closer = new Timer { Interval = 100 };
            closer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo field = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (field == null) continue;
                    text = (string)field.GetValue(f);
                    f.Close();
                }
            };
            closer.Start();
            Knowledge.Button(form).Text = "...";
            Knowledge.Call(form, "button1_Click", form, EventArgs.Empty);
            closer.Dispose();
            Assert.Contains("请选择 4～10 个症状", text);
        }
    }

    [Fact]
    public void BianZhengRanksTheSyndromeAndDrawsItsGraphs()
    {
        // Emptying Images first means the later File.Exists checks prove that this call wrote the
        // files.
        foreach (string f in Directory.GetFiles(Path.Combine(Application.StartupPath, "Images"))) File.Delete(f);

        string page = (string)Knowledge.Call(knowledge.Form, "BianZheng", Symptoms);

        // Six inline images and each rank 1 to 3 appearing twice means two ranked lists of three;
        // the text before the organ heading holds one list and the rest holds the other.
        Assert.Equal(6, Regex.Matches(page, "<td><img src=\"data:image/png;base64,").Count);
        for (int rank = 1; rank <= 3; rank++)
            Assert.Equal(2, Regex.Matches(page, "<td>" + rank + "</td>").Count);
        int organs = page.IndexOf("脏<br>腑");
        Assert.True(organs > 0);
        Assert.Matches("<td>1</td>\\n<td><img[^\\n]*\\n[^\\n]*>风寒犯肺证</font>", page.Substring(organs));
        Assert.Matches("<td>1</td>\\n<td><img[^\\n]*\\n[^\\n]*>表寒证</font>", page.Substring(0, organs));

        // Each tab has its own flow graph, saved as Images/1.png, 2.png and so on up to the tab
        // count.
        int tabs = Regex.Matches(page, "name=\"dvx\"").Count;
        Assert.Equal(tabs, Regex.Matches(page, "name=\"flow_graph\"").Count);
        for (int m = 1; m <= tabs; m++)
            Assert.True(File.Exists(Path.Combine(Application.StartupPath, "Images", m + ".png")));
    }

    [Fact]
    public void XiJiePrintsTheSyndromeWithItsHerbs()
    {
        SyndromeInfo si = XSyndrome.Find("风寒犯肺证");
        string page = (string)Knowledge.Call(knowledge.Form, "XiJie", Symptoms, "风寒犯肺证");

        foreach (string field in new[] { si.Alias, si.Comment, si.Pathogeny, si.Reference, si.Transfer, si.Prescription, si.Medicines, si.Acupuncture, si.Prevention })
            Assert.Contains(field, page);
        Assert.Contains("<b>辛温解表</b>", page);
        Assert.Contains("<b>宣肺止咳</b>", page);
        foreach (string herb in new[] { "麻黄", "桂枝", "紫苏叶", "荆芥", "防风", "苦杏仁", "桔梗" })
            Assert.Contains("onclick=\"drug('" + herb + "')\"", page);
        Assert.True(File.Exists(Path.Combine(Application.StartupPath, "Images", "0.png")));

        // A root name that the knowledge does not hold is passed over, not drawn as the error image.
        string root = si.Root;
        si.Root = root + "；无此证";
        // The record comes from the shared table, so the root is restored in finally even if the
        // call throws, keeping later tests on unchanged data.
        try
        {
            Knowledge.Call(knowledge.Form, "XiJie", Symptoms, "风寒犯肺证");
        }
        finally
        {
            si.Root = root;
        }
        using (Image graph = Image.FromFile(Path.Combine(Application.StartupPath, "Images", "0.png")))
            Assert.True(graph.Height > 200);
    }

    [Fact]
    public void HerbPageShowsNameAndFunction()
    {
        // Find returns the indexed record, and Show builds its full page including the home link.
        string page = XDrug.Find("防风").Show();

        Assert.Contains("<title>防风</title>", page);
        Assert.Contains("发散风寒", page);
        Assert.Contains("value='home://'", page);
    }

    [Fact]
    public void WelcomePageLinksHomeAndOutside()
    {
        string page = (string)Knowledge.Call(knowledge.Form, "WELCOME");

        Assert.Contains("id=\"result\"", page);
        Assert.Contains("value='http://www.vendor.example'", page);
        Assert.Contains("style='border-collapse:collapse;'>", page);
    }
}
