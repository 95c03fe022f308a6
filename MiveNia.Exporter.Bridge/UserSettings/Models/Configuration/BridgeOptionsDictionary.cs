/*
 * String-keyed collection of BridgeOptions with no added behavior.
 */
using System.Collections.Generic;

namespace MiveNia.Exporter.Bridge.UserSettings.Models.Configuration
{
    public class BridgeOptionsDictionary : Dictionary<string, BridgeOptions>
    {
    }
}
