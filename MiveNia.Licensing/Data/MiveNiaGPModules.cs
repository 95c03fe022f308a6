/*
 * Defines the integer codes for the GP product's modules, as used by the licensing code, with 0
 * set aside for features that need no module license. Each other member carries an EnumStringValue
 * attribute. Its arguments are a resource key, the name "MiveNia.Licensing" and "ResourceStrings".
 * A few members also carry LicenseSubscription, which takes a LicenseTypes value and a boolean
 * flag. Every number is written out by hand, so a member is identified by its value, not by its
 * position, and reordering the lines changes nothing.
 */
using MiveNia.Licensing.Attributes;
using MiveNia.Licensing.Misc;
using MiveNia.Localization;

namespace MiveNia.Licensing.Data
{
    /// <summary>
    /// The values are explicit and leave gaps: 9, 13–14, 27–29, 31–33, 35–37, 57–199 and 203–209.
    /// C# lets two members share a value, so a new member must take a number no other member uses.
    /// Otherwise the two names become equal and can no longer be told apart.
    /// </summary>
    public enum MiveNiaGPModules
    {
        /// <summary>
        /// Zero is default(MiveNiaGPModules), so a field or variable that was never assigned reads
        /// as this member. It is also the only member with no EnumStringValue and no
        /// LicenseSubscription.
        /// </summary>
        No_Feature_License_Required = 0,
        /// <summary>
        /// Core is the one member marked ConcurrentUser with the flag false. The two Workflow
        /// members use Site with true, and members 200–210 use ConcurrentUser with true.
        /// </summary>
        [LicenseSubscription(LicenseTypes.ConcurrentUser, false)]
        [EnumStringValue("LIC_Core", "MiveNia.Licensing", "ResourceStrings")]
        Core = 1,
        [EnumStringValue("LIC_Alpha", "MiveNia.Licensing", "ResourceStrings")]
        Alpha = 2,
        [EnumStringValue("LIC_Beta", "MiveNia.Licensing", "ResourceStrings")]
        Beta = 3,

        /// <summary>
        /// Members 4–10 use keys with the LIC_SPGP_ prefix, and 9 is skipped.
        /// </summary>
        [EnumStringValue("LIC_SPGP_DistributionBOM", "MiveNia.Licensing", "ResourceStrings")]
        DistributionBOM = 4,
        [EnumStringValue("LIC_SPGP_Manufacturing", "MiveNia.Licensing", "ResourceStrings")]
        Manufacturing = 5,
        [EnumStringValue("LIC_SPGP_Configurator", "MiveNia.Licensing", "ResourceStrings")]
        Configurator = 6,
        [EnumStringValue("LIC_SPGP_BusinessRules", "MiveNia.Licensing", "ResourceStrings")]
        BusinessRules = 7,
        [EnumStringValue("LIC_SPGP_AutoGlass", "MiveNia.Licensing", "ResourceStrings")]
        AutoGlass = 8,
        [EnumStringValue("LIC_SPGP_Web", "MiveNia.Licensing", "ResourceStrings")]
        Web = 10,

        /// <summary>
        /// The CON_ members run from 11 to 40 with LIC_SPGP_CON_ keys. Their numbers are not
        /// contiguous, so the next free value cannot be found by counting members.
        /// </summary>
        [EnumStringValue("LIC_SPGP_CON_BlueMoon", "MiveNia.Licensing", "ResourceStrings")]
        CON_BlueMoon = 11,
        [EnumStringValue("LIC_SPGP_CON_KwikTag", "MiveNia.Licensing", "ResourceStrings")]
        CON_KwikTag = 12,
        [EnumStringValue("LIC_SPGP_CON_Binary_Stream", "MiveNia.Licensing", "ResourceStrings")]
        CON_Binary_Stream = 15,
        [EnumStringValue("LIC_SPGP_CON_Wennsoft", "MiveNia.Licensing", "ResourceStrings")]
        CON_Wennsoft = 16,
        [EnumStringValue("LIC_SPGP_CON_EDI", "MiveNia.Licensing", "ResourceStrings")]
        CON_EDI = 17,
        [EnumStringValue("LIC_SPGP_CON_Telesales", "MiveNia.Licensing", "ResourceStrings")]
        CON_Telesales = 18,
        [EnumStringValue("LIC_SPGP_CON_CaseTracker", "MiveNia.Licensing", "ResourceStrings")]
        CON_CaseTracker = 19,
        [EnumStringValue("LIC_SPGP_CON_WorkWave", "MiveNia.Licensing", "ResourceStrings")]
        CON_WorkWave = 20,
        [EnumStringValue("LIC_SPGP_CON_Dispatch", "MiveNia.Licensing", "ResourceStrings")]
        CON_Dispatch = 21,
        [EnumStringValue("LIC_SPGP_CON_Avalara", "MiveNia.Licensing", "ResourceStrings")]
        CON_Avalara = 22,
        [EnumStringValue("LIC_SPGP_CON_Payfabric", "MiveNia.Licensing", "ResourceStrings")]
        CON_Payfabric = 23,

        /// <summary>
        /// The AutomationAgent members take 24–26, 30 and 34, and the values between them are
        /// unused.
        /// </summary>
        [EnumStringValue("LIC_SPGP_CON_AutomationAgent", "MiveNia.Licensing", "ResourceStrings")]
        CON_AutomationAgent = 24,
        [EnumStringValue("LIC_SPGP_CON_AutomationAgent_Magento", "MiveNia.Licensing", "ResourceStrings")]
        CON_AutomationAgent_Magento = 25,
        [EnumStringValue("LIC_SPGP_CON_AutomationAgent_CommerceV3", "MiveNia.Licensing", "ResourceStrings")]
        CON_AutomationAgent_CommerceV3 = 26,
        [EnumStringValue("LIC_SPGP_CON_AutomationAgent_Shopify", "MiveNia.Licensing", "ResourceStrings")]
        CON_AutomationAgent_Shopify = 30,
        [EnumStringValue("LIC_SPGP_CON_AutomationAgent_ChannelAdvisor", "MiveNia.Licensing", "ResourceStrings")]
        CON_AutomationAgent_ChannelAdvisor = 34,

        [EnumStringValue("LIC_SPGP_CON_ThomsonReuters", "MiveNia.Licensing", "ResourceStrings")]
        CON_ThomsonReuters = 38,
        [EnumStringValue("LIC_SPGP_CON_Pacejet", "MiveNia.Licensing", "ResourceStrings")]
        CON_Pacejet = 39,

        [EnumStringValue("LIC_SPGP_CON_Square", "MiveNia.Licensing", "ResourceStrings")]
        CON_Square = 40,

        /// <summary>
        /// The SUB_ members 41–56 are contiguous and use LIC_SUB_ keys. Only 43 and 44 among them
        /// carry LicenseSubscription.
        /// </summary>
        [EnumStringValue("LIC_SUB_Purchasing", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Purchasing = 41,
        [EnumStringValue("LIC_SUB_Resources", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Resources = 42,
        /// <summary>
        /// Both Workflow_And_Profit_Engine members pair Site with true. They are the only Site
        /// entries in this enum.
        /// </summary>
        [LicenseSubscription(LicenseTypes.Site, true)]
        [EnumStringValue("LIC_SUB_Workflow_And_Profit_Engine_Essential", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Workflow_And_Profit_Engine_Essential = 43,
        [LicenseSubscription(LicenseTypes.Site, true)]
        [EnumStringValue("LIC_SUB_Workflow_And_Profit_Engine_Professional", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Workflow_And_Profit_Engine_Professional = 44,
        [EnumStringValue("LIC_SUB_Pricing", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Pricing = 45,
        [EnumStringValue("LIC_SUB_Credit_Card_Processing", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Credit_Card_Processing = 46,
        [EnumStringValue("LIC_SUB_CUT_Intelligence", "MiveNia.Licensing", "ResourceStrings")]
        SUB_CUT_Intelligence = 47,
        [EnumStringValue("LIC_SUB_Equipment", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Equipment = 48,
        [EnumStringValue("LIC_SUB_Returns_Tracker", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Returns_Tracker = 49,
        [EnumStringValue("LIC_SUB_EDI_Essentials", "MiveNia.Licensing", "ResourceStrings")]
        SUB_EDI_Essentials = 50,
        [EnumStringValue("LIC_SUB_CRM", "MiveNia.Licensing", "ResourceStrings")]
        SUB_CRM = 51,
        [EnumStringValue("LIC_SUB_Binary_Stream_MEM", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Binary_Stream_MEM = 52,
        [EnumStringValue("LIC_SUB_Blue_Moon", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Blue_Moon = 53,
        [EnumStringValue("LIC_SUB_AutomationAgent_Core", "MiveNia.Licensing", "ResourceStrings")]
        SUB_AutomationAgent_Core = 54,
        [EnumStringValue("LIC_SUB_Light_Manufacturing", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Light_Manufacturing = 55,
        [EnumStringValue("LIC_SUB_EDI_Professional", "MiveNia.Licensing", "ResourceStrings")]
        SUB_EDI_Professional = 56,

        /// <summary>
        /// Members 200–210 each carry ConcurrentUser with true. For 200–202 the key adds COM_,
        /// which the member name lacks: SUB_Essentials maps to LIC_SUB_COM_Essentials.
        /// </summary>
        [LicenseSubscription(LicenseTypes.ConcurrentUser, true)]
        [EnumStringValue("LIC_SUB_COM_Essentials", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Essentials = 200,
        [LicenseSubscription(LicenseTypes.ConcurrentUser, true)]
        [EnumStringValue("LIC_SUB_COM_Professional", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Professional = 201,
        [LicenseSubscription(LicenseTypes.ConcurrentUser, true)]
        [EnumStringValue("LIC_SUB_COM_Enterprise", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Enterprise = 202,
        /// <summary>
        /// 210 is the highest value, and its key LIC_SUB_CRM_Essentials matches its member name.
        /// </summary>
        [LicenseSubscription(LicenseTypes.ConcurrentUser, true)]
        [EnumStringValue("LIC_SUB_CRM_Essentials", "MiveNia.Licensing", "ResourceStrings")]
        SUB_CRM_Essentials = 210
    }
}
