/*
 * Numbers the modules of the Additions product; Map turns these members into a number-to-name
 * dictionary for SPSoftware.Additions, so each value must stay unique.
 */
using MiveNia.Localization;

namespace MiveNia.Licensing.Data
{
    public enum AdditionsModules
    {
        #region MiveNia

        [EnumStringValue("LIC_Core", "MiveNia.Licensing", "ResourceStrings")]
        Core = 1,
        [EnumStringValue("LIC_Alpha", "MiveNia.Licensing", "ResourceStrings")]
        Alpha = 2,
        [EnumStringValue("LIC_Beta", "MiveNia.Licensing", "ResourceStrings")]
        Beta = 3,
        /// <summary>
        /// From 4 upward the localization keys carry the LIC_ADD_ prefix, while 1 to 3 reuse the
        /// LIC_Core, LIC_Alpha and LIC_Beta keys found in the other module enums.
        /// </summary>
        [EnumStringValue("LIC_ADD_CardControl", "MiveNia.Licensing", "ResourceStrings")]
        CardControl = 4,
        [EnumStringValue("LIC_ADD_UserFields", "MiveNia.Licensing", "ResourceStrings")]
        UserFields = 5, 
        [EnumStringValue("LIC_ADD_Search", "MiveNia.Licensing", "ResourceStrings")]
        Search = 6,

        #endregion
    }
}
