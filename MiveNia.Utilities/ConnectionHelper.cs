/*
 * Finds one key in a semicolon-separated key=value string, compares keys case-insensitively, and
 * returns the trimmed value of the first match, or null.
 */
namespace MiveNia.Utilities
{
    public class ConnectionHelper
    {
        public static string ParseConnectionString(string connString, string getValueNamed)
        {
            foreach (var parameter in connString.Split(';'))
            {
                // Splitting into at most two parts keeps any '=' inside the value.
                var kvp = parameter.Split(new[] { '=' }, 2);

                if (kvp[0].Trim().ToLower() == getValueNamed.ToLower())
                {
                    return kvp[1].Trim();
                }
            }
            return null;
        }
    }
}
