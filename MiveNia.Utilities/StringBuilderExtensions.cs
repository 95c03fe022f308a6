/*
 * Appends one formatted line prefixed by indent tab characters; indent 2 yields two tabs, and zero
 * or negative adds none.
 */
using System.Text;

namespace MiveNia.Utilities
{
    public static class StringBuilderExtensions
    {
        public static void AddLine(this StringBuilder sb, int indent, string formatString, params object[] formatStringParams)
        {
            string indentstring = "";
            for (int i = 0; i < indent; i++)
            {
                indentstring += "\t";
            }
            sb.AppendLine(indentstring + string.Format(formatString, formatStringParams));
        }
    }
}
