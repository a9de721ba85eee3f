/*
 * Holds the separator characters shared by the rule engine: '^' between key fields and list
 * entries, ':' between a fact id and its entity, and '.' between joined names.
 */
namespace DRAROVO.AI.RuleEngine
{
    public static class KCommon
    {
        public static char SplitChar = '^';
        public static string SplitString = SplitChar.ToString();
        public static char VarSplitChar = ':';
        public static string VarSplitString = VarSplitChar.ToString();

        public static char ParentSplitChar = '.';
        public static string ParentSplitString = ParentSplitChar.ToString();
    }
}
