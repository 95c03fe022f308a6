using MiveNia.Localization;

namespace MiveNia.Licensing.Data
{
    /// <summary>
    /// Holds only the common Core, Alpha and Beta modules.
    /// </summary>
    public enum MiveNiaAPIGPModules
    {
        #region MiveNia

        [EnumStringValue("LIC_Core", "MiveNia.Licensing", "ResourceStrings")]
        Core = 1,
        [EnumStringValue("LIC_Alpha", "MiveNia.Licensing", "ResourceStrings")]
        Alpha = 2,
        [EnumStringValue("LIC_Beta", "MiveNia.Licensing", "ResourceStrings")]
        Beta = 3

        #endregion
    }
}
