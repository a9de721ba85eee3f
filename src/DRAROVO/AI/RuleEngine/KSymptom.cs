/*
 * Data records for a symptom and its named branches. Weight defaults to 1 and Frequency to 0, and
 * Branchs starts as an empty list rather than null.
 */
using System.Collections.Generic;

namespace DRAROVO.AI.RuleEngine
{
    public class SymptomInfo
    {
        public string Id = "";
        public string Gender = "";
        public string Department = "";
        public string Body = "";
        public string Name = "";
        public string Alias = "";
        public string Comment = "";
        public string Image = "";
        public int Frequency = 0;
        public double Weight = 1;

        public List<BranchInfo> Branchs = new List<BranchInfo>();
    }

    public class BranchInfo
    {
        public string Id = "";
        public string Name = "";
        public string Description = "";
    }
}
