/*
 * Shared helpers for the rule engine: a random number source, blank stripping, and the HTML page
 * frame that pages such as DrugInfo.Show wrap their body in.
 */
using System;
using System.Text;

namespace DRAROVO.AI.RuleEngine
{
    public static class XBase
    {
        public static string ApplicationVersion = "1.0";

        public static int PageSize = 1000;

        private static Random random = new Random();

        /// <summary>
        /// Returns 0 to n-1 from one shared generator.
        /// </summary>
        public static int Rand(int n)
        {
            return random.Next(n);
        }

        public static string StripBlank(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                // Drops ASCII space, the full-width ideographic space, tab, CR and LF; all other
                // characters are kept in order.
                if (" 　\t\r\n".IndexOf(c) < 0) sb.Append(c);
            }
            return sb.ToString();
        }

        public static string HEAD(string title)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<!DOCTYPE html>");
            sb.AppendLine("<html>");
            sb.AppendLine("<head>");
            sb.AppendLine("<meta http-equiv=\"content-type\" content=\"text/html; charset=utf-8\" />");
            sb.AppendLine("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\">");
            sb.AppendLine("<title>" + title + "</title>");
            sb.AppendLine("</head>");
            sb.AppendLine("<body>");
            // Every page carries this hidden result field; links such as the one in DrugInfo.Show
            // write their target into it.
            sb.AppendLine("<input type=\"hidden\" id=\"result\" name=\"result\" value=\"\">");
            return sb.ToString();
        }

        public static string FOOT()
        {
            return "</body>" + Environment.NewLine + "</html>";
        }
    }
}
