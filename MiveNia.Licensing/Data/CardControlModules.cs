/*
 * Module numbers for the CardControl product, loaded by Map under SPSoftware.CardControl as
 * thirteen number-to-name entries, from 1 Core to 13 TokenManagement. Values must stay distinct,
 * because LoadEnum adds each number as a dictionary key and a repeated key throws.
 */
using MiveNia.Localization;

namespace MiveNia.Licensing.Data
{
    public enum CardControlModules
    {
        #region MiveNia

        [EnumStringValue("LIC_Core", "MiveNia.Licensing", "ResourceStrings")]
        Core = 1,
        [EnumStringValue("LIC_Alpha", "MiveNia.Licensing", "ResourceStrings")]
        Alpha = 2,
        [EnumStringValue("LIC_Beta", "MiveNia.Licensing", "ResourceStrings")]
        Beta = 3,
        /// <summary>
        /// From 4 upward the localization keys carry the LIC_CC_ prefix, while 1 to 3 share the
        /// LIC_Core, LIC_Alpha and LIC_Beta keys used by the other module enums.
        /// </summary>
        [EnumStringValue("LIC_CC_CardControlSDK", "MiveNia.Licensing", "ResourceStrings")]
        CardControlSDK = 4,
        [EnumStringValue("LIC_CC_AssureBuy", "MiveNia.Licensing", "ResourceStrings")]
        AssureBuy = 5,
        [EnumStringValue("LIC_CC_PayFlowPro", "MiveNia.Licensing", "ResourceStrings")]
        PayFlowPro = 6,
        [EnumStringValue("LIC_CC_AuthorizeDotNet", "MiveNia.Licensing", "ResourceStrings")]
        AuthorizeDotNet = 7,
        [EnumStringValue("LIC_CC_LitleOnline", "MiveNia.Licensing", "ResourceStrings")]
        LitleOnline = 8,
        [EnumStringValue("LIC_CC_FirstDataE4", "MiveNia.Licensing", "ResourceStrings")]
        FirstDataE4 = 9,
        [EnumStringValue("LIC_CC_Moneris", "MiveNia.Licensing", "ResourceStrings")]
        Moneris = 10,
        [EnumStringValue("LIC_CC_ThreeDelta", "MiveNia.Licensing", "ResourceStrings")]
        ThreeDelta = 11,
        [EnumStringValue("LIC_CC_Vantiv", "MiveNia.Licensing", "ResourceStrings")]
        Vantiv = 12,
        [EnumStringValue("LIC_CC_TokenManagement", "MiveNia.Licensing", "ResourceStrings")]
        TokenManagement = 13

        #endregion
    }
}
