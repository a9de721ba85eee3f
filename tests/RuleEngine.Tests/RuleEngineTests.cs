/*
 * Checks fact queries, loading facts from a file, the weight split of OptimizationSecond, and herb
 * lookup by treatment principle, against the knowledge shared through the Knowledge collection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAROVO.AI.RuleEngine;
using Xunit;

[Collection("Knowledge")]
public class RuleEngineTests
{
    /// <summary>
    /// Builds rules R1, R2 and so on, one per symptom, all sharing variable v with predicate "有",
    /// so a query must bind syndromes that satisfy every rule.
    /// </summary>
    static List<RuleInfo> Rules(VarInfo v, params string[] symptoms)
    {
        return symptoms.Select((s, i) => new RuleInfo("R" + (i + 1), v, "有", s)).ToList();
    }

    static string[] Bound(VarInfo v)
    {
        // Value holds '^'-separated "id:name" entries; each is cut after its first colon, so
        // "99000001:试验证" yields "试验证".
        return v.Value.Split('^').Select(e => e.Substring(e.IndexOf(':') + 1)).ToArray();
    }

    [Fact]
    public void QueryBindsTheSyndromesThatHaveEverySymptom()
    {
        XSyndrome.AddtoKnowledges();
        VarInfo x = new VarInfo("X1", "");
        List<RuleInfo> rules = Rules(x, "咳嗽");

        XFact.Query(ref rules);
        // One symptom binds two syndromes; adding a second symptom narrows the shared variable to
        // the one syndrome holding both.
        Assert.Equal(new[] { "风寒犯肺证", "风热犯肺证" }, Bound(x).OrderBy(n => n).ToArray());

        x = new VarInfo("X1", "");
        rules = Rules(x, "咳嗽", "咳痰清稀");
        XFact.Query(ref rules);
        Assert.Equal(new[] { "风寒犯肺证" }, Bound(x));

        // A symptom that no fact holds binds nothing and leaves the later rules to be bound.
        VarInfo none = new VarInfo("X1", "");
        x = new VarInfo("X2", "");
        rules = new List<RuleInfo> { new RuleInfo("R1", none, "有", "无此症状"), new RuleInfo("R2", x, "有", "咳痰清稀") };
        XFact.Query(ref rules);
        Assert.Equal(new[] { "风寒犯肺证" }, Bound(x));
    }

    [Fact]
    public void QuerySeesTheFactsThatInitializeLoads()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "[{\"Id\":\"99000001\",\"Entity\":\"试验证\",\"Predicate\":\"有\",\"Ability\":\"试验症\"}]");
        XFact.Initialize(file);
        File.Delete(file);

        VarInfo x = new VarInfo("X1", "");
        List<RuleInfo> rules = Rules(x, "试验症");
        XFact.Query(ref rules);
        // The bound value pairs the fact's Id with its Entity.
        Assert.Equal("99000001:试验证", x.Value);
    }

    [Fact]
    public void OptimizationSecondGivesThreeWeightsPerTypeThatAddUpToOne()
    {
        // A null variable is enough here; the six symptoms yield three points of type 1 then three
        // of type 2, each group's weights summing to 1 within nine decimal places.
        List<PointInfo> points = XFact.OptimizationSecond(Rules(null, "潮热", "盗汗", "干咳", "舌红", "脉细", "脉数"));

        Assert.Equal(new[] { 1, 1, 1, 2, 2, 2 }, points.Select(p => p.Type).ToArray());
        Assert.Equal(1.0, points.Take(3).Sum(p => p.Weight), 9);
        Assert.Equal(1.0, points.Skip(3).Sum(p => p.Weight), 9);
        Assert.Equal("阴虚证", points[0].FactName);
        Assert.Equal("肺阴虚证", points[3].FactName);
    }

    [Fact]
    public void FindFunctionTakesThePrincipleAndItsAliases()
    {
        List<string> herbs = XDrug.FindFunction("辛温解表");

        Assert.Contains("麻黄", herbs);
        Assert.Contains("防风", herbs);
        Assert.DoesNotContain("薄荷", herbs);
        Assert.Empty(XDrug.FindFunction("无此治则"));
    }
}
