/*
 * Holds SQL text and its named parameters. AddParameters merges in new entries without overwriting
 * existing keys, while UpdateParameters overwrites only the keys already present.
 */
using System.Collections.Generic;

namespace MiveNia.Exporter.Core.Sql;

public class Query
{
    public string? Sql { get; set; }
    public IDictionary<string, object>? Parameters { get; set; }
    public void AddParameters(IDictionary<string, object> parameters)
    {
        if (Parameters is null)
        {
            // The given dictionary is adopted by reference, so later additions also change the
            // caller's dictionary.
            Parameters = parameters;
            return;
        }

        foreach (var parameter in parameters)
        {
            if (!Parameters.ContainsKey(parameter.Key))
            {
                Parameters.Add(parameter);
            }
        }
    }

    public void UpdateParameters(IDictionary<string, object> parameters)
    {
        foreach (var parameter in parameters)
        {
            // Keys that are not already present are ignored, and Parameters must be set before
            // this is called.
            if (Parameters!.ContainsKey(parameter.Key))
            {
                Parameters![parameter.Key] = parameter.Value;
            }
        }
    }
}
