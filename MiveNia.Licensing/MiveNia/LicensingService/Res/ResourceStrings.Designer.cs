namespace MiveNia.LicensingService.Res {
    /// <summary>
    ///   Klasa zasobu wymagająca zdefiniowania ścieżki dostępu do zasobu w celu uniknięcia wystąpienia błędów wynikających z niskiego poziomu uprawnień.
    ///   Aby zmodyfikować ścieżkę dostępu, ponownie utwórz plik ResourceStrings.resx używając narzędzia ResGen.exe
    ///   z parametrem PublicClass.
    /// </summary>
    // Ta klasa została wygenerowana automatycznie przez klasę StronglyTypedResourceBuilder
    // za pomocą narzędzia, takie jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć członka, edytuj plik ResourceStrings.resx i ponownie uruchom narzędzie ResGen
    // z opcją /str lub ponownie utwórz projekt programu VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResourceStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourceStrings() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie ResourceManager używane przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MiveNia.LicensingService.Res.ResourceStrings", typeof(ResourceStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków przeszukiwania zasobu za pomocą tej silnie typizowanej klasy zasobu.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string COL_ACTIVATED {
            get {
                return ResourceManager.GetString("COL_ACTIVATED", resourceCulture);
            }
        }
        
        public static string COL_ACTIVATED_ON {
            get {
                return ResourceManager.GetString("COL_ACTIVATED_ON", resourceCulture);
            }
        }
        
        public static string COL_ACTIVATION_CODE {
            get {
                return ResourceManager.GetString("COL_ACTIVATION_CODE", resourceCulture);
            }
        }
        
        public static string COL_CHANGED_BY {
            get {
                return ResourceManager.GetString("COL_CHANGED_BY", resourceCulture);
            }
        }
        
        public static string COL_CHANGED_ON {
            get {
                return ResourceManager.GetString("COL_CHANGED_ON", resourceCulture);
            }
        }
        
        public static string COL_CODE {
            get {
                return ResourceManager.GetString("COL_CODE", resourceCulture);
            }
        }
        
        public static string COL_CREATED_BY {
            get {
                return ResourceManager.GetString("COL_CREATED_BY", resourceCulture);
            }
        }
        
        public static string COL_CREATED_ON {
            get {
                return ResourceManager.GetString("COL_CREATED_ON", resourceCulture);
            }
        }
        
        public static string COL_CUSTOMER_ID {
            get {
                return ResourceManager.GetString("COL_CUSTOMER_ID", resourceCulture);
            }
        }
        
        public static string COL_CUSTOMER_NAME {
            get {
                return ResourceManager.GetString("COL_CUSTOMER_NAME", resourceCulture);
            }
        }
        
        public static string COL_CUSTOMER_NUM {
            get {
                return ResourceManager.GetString("COL_CUSTOMER_NUM", resourceCulture);
            }
        }
        
        public static string COL_DESCRIPTION {
            get {
                return ResourceManager.GetString("COL_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string COL_DEVICEACTIVATION_ID {
            get {
                return ResourceManager.GetString("COL_DEVICEACTIVATION_ID", resourceCulture);
            }
        }
        
        public static string COL_DURATION_QUANTITY {
            get {
                return ResourceManager.GetString("COL_DURATION_QUANTITY", resourceCulture);
            }
        }
        
        public static string COL_DURATION_TYPE {
            get {
                return ResourceManager.GetString("COL_DURATION_TYPE", resourceCulture);
            }
        }
        
        public static string COL_EMAIL_ADDRESS {
            get {
                return ResourceManager.GetString("COL_EMAIL_ADDRESS", resourceCulture);
            }
        }
        
        public static string COL_EXPIRATION_DATE {
            get {
                return ResourceManager.GetString("COL_EXPIRATION_DATE", resourceCulture);
            }
        }
        
        public static string COL_HARDWARE_VERSION {
            get {
                return ResourceManager.GetString("COL_HARDWARE_VERSION", resourceCulture);
            }
        }
        
        public static string COL_LATEST_VERSION {
            get {
                return ResourceManager.GetString("COL_LATEST_VERSION", resourceCulture);
            }
        }
        
        public static string COL_LICENSE_ID {
            get {
                return ResourceManager.GetString("COL_LICENSE_ID", resourceCulture);
            }
        }
        
        public static string COL_LICENSE_KEY {
            get {
                return ResourceManager.GetString("COL_LICENSE_KEY", resourceCulture);
            }
        }
        
        public static string COL_LICENSE_STATE {
            get {
                return ResourceManager.GetString("COL_LICENSE_STATE", resourceCulture);
            }
        }
        
        public static string COL_LICENSE_TYPE {
            get {
                return ResourceManager.GetString("COL_LICENSE_TYPE", resourceCulture);
            }
        }
        
        public static string COL_LICENSEASSIGNMENT_ID {
            get {
                return ResourceManager.GetString("COL_LICENSEASSIGNMENT_ID", resourceCulture);
            }
        }
        
        public static string COL_LICENSEAUDIT_ID {
            get {
                return ResourceManager.GetString("COL_LICENSEAUDIT_ID", resourceCulture);
            }
        }
        
        public static string COL_MACHINE_ID {
            get {
                return ResourceManager.GetString("COL_MACHINE_ID", resourceCulture);
            }
        }
        
        public static string COL_MESSAGE {
            get {
                return ResourceManager.GetString("COL_MESSAGE", resourceCulture);
            }
        }
        
        public static string COL_MODULE_ID {
            get {
                return ResourceManager.GetString("COL_MODULE_ID", resourceCulture);
            }
        }
        
        public static string COL_NAME {
            get {
                return ResourceManager.GetString("COL_NAME", resourceCulture);
            }
        }
        
        public static string COL_OS_VERSION {
            get {
                return ResourceManager.GetString("COL_OS_VERSION", resourceCulture);
            }
        }
        
        public static string COL_PACKAGE_ID {
            get {
                return ResourceManager.GetString("COL_PACKAGE_ID", resourceCulture);
            }
        }
        
        public static string COL_PACKAGEACTIVATIONCODE_ID {
            get {
                return ResourceManager.GetString("COL_PACKAGEACTIVATIONCODE_ID", resourceCulture);
            }
        }
        
        public static string COL_PACKAGEAUDIT_ID {
            get {
                return ResourceManager.GetString("COL_PACKAGEAUDIT_ID", resourceCulture);
            }
        }
        
        public static string COL_PACKAGELINE_ID {
            get {
                return ResourceManager.GetString("COL_PACKAGELINE_ID", resourceCulture);
            }
        }
        
        public static string COL_PURCHASE_TYPE {
            get {
                return ResourceManager.GetString("COL_PURCHASE_TYPE", resourceCulture);
            }
        }
        
        public static string COL_QUANTITY {
            get {
                return ResourceManager.GetString("COL_QUANTITY", resourceCulture);
            }
        }
        
        public static string COL_RETIRED {
            get {
                return ResourceManager.GetString("COL_RETIRED", resourceCulture);
            }
        }
        
        public static string COL_SINGLE_USE {
            get {
                return ResourceManager.GetString("COL_SINGLE_USE", resourceCulture);
            }
        }
        
        public static string COL_SITE_ID {
            get {
                return ResourceManager.GetString("COL_SITE_ID", resourceCulture);
            }
        }
        
        public static string COL_SITEACTIVATIONCODE_ID {
            get {
                return ResourceManager.GetString("COL_SITEACTIVATIONCODE_ID", resourceCulture);
            }
        }
        
        public static string COL_SOFTWARE_ID {
            get {
                return ResourceManager.GetString("COL_SOFTWARE_ID", resourceCulture);
            }
        }
        
        public static string COL_SOFTWARE_NAME {
            get {
                return ResourceManager.GetString("COL_SOFTWARE_NAME", resourceCulture);
            }
        }
        
        public static string COL_SOFTWAREAUDIT_ID {
            get {
                return ResourceManager.GetString("COL_SOFTWAREAUDIT_ID", resourceCulture);
            }
        }
        
        public static string COL_SOFTWAREMODULE_ID {
            get {
                return ResourceManager.GetString("COL_SOFTWAREMODULE_ID", resourceCulture);
            }
        }
        
        public static string COL_SOFTWAREMODULE_NAME {
            get {
                return ResourceManager.GetString("COL_SOFTWAREMODULE_NAME", resourceCulture);
            }
        }
        
        public static string COL_USER_ID {
            get {
                return ResourceManager.GetString("COL_USER_ID", resourceCulture);
            }
        }
        
        public static string COL_USERNAME {
            get {
                return ResourceManager.GetString("COL_USERNAME", resourceCulture);
            }
        }
        
        public static string COL_VERSION {
            get {
                return ResourceManager.GetString("COL_VERSION", resourceCulture);
            }
        }
        
        public static string LIC_ADD_CardControl {
            get {
                return ResourceManager.GetString("LIC_ADD_CardControl", resourceCulture);
            }
        }
        
        public static string LIC_ADD_Search {
            get {
                return ResourceManager.GetString("LIC_ADD_Search", resourceCulture);
            }
        }
        
        public static string LIC_ADD_UserFields {
            get {
                return ResourceManager.GetString("LIC_ADD_UserFields", resourceCulture);
            }
        }
        
        public static string LIC_Alpha {
            get {
                return ResourceManager.GetString("LIC_Alpha", resourceCulture);
            }
        }
        
        public static string LIC_Beta {
            get {
                return ResourceManager.GetString("LIC_Beta", resourceCulture);
            }
        }
        
        public static string LIC_CC_AssureBuy {
            get {
                return ResourceManager.GetString("LIC_CC_AssureBuy", resourceCulture);
            }
        }
        
        public static string LIC_CC_AuthorizeDotNet {
            get {
                return ResourceManager.GetString("LIC_CC_AuthorizeDotNet", resourceCulture);
            }
        }
        
        public static string LIC_CC_CardControlSDK {
            get {
                return ResourceManager.GetString("LIC_CC_CardControlSDK", resourceCulture);
            }
        }
        
        public static string LIC_CC_FirstDataE4 {
            get {
                return ResourceManager.GetString("LIC_CC_FirstDataE4", resourceCulture);
            }
        }
        
        public static string LIC_CC_LitleOnline {
            get {
                return ResourceManager.GetString("LIC_CC_LitleOnline", resourceCulture);
            }
        }
        
        public static string LIC_CC_Moneris {
            get {
                return ResourceManager.GetString("LIC_CC_Moneris", resourceCulture);
            }
        }
        
        public static string LIC_CC_PayFlowPro {
            get {
                return ResourceManager.GetString("LIC_CC_PayFlowPro", resourceCulture);
            }
        }
        
        public static string LIC_CC_ThreeDelta {
            get {
                return ResourceManager.GetString("LIC_CC_ThreeDelta", resourceCulture);
            }
        }
        
        public static string LIC_CC_TokenManagement {
            get {
                return ResourceManager.GetString("LIC_CC_TokenManagement", resourceCulture);
            }
        }
        
        public static string LIC_CC_Vantiv {
            get {
                return ResourceManager.GetString("LIC_CC_Vantiv", resourceCulture);
            }
        }
        
        public static string LIC_Connection_Successful {
            get {
                return ResourceManager.GetString("LIC_Connection_Successful", resourceCulture);
            }
        }
        
        public static string LIC_Core {
            get {
                return ResourceManager.GetString("LIC_Core", resourceCulture);
            }
        }
        
        public static string LIC_Customer_Has_No_Licenses {
            get {
                return ResourceManager.GetString("LIC_Customer_Has_No_Licenses", resourceCulture);
            }
        }
        
        public static string LIC_Customer_Not_Found {
            get {
                return ResourceManager.GetString("LIC_Customer_Not_Found", resourceCulture);
            }
        }
        
        public static string LIC_Customer_Number_Null_Error {
            get {
                return ResourceManager.GetString("LIC_Customer_Number_Null_Error", resourceCulture);
            }
        }
        
        public static string LIC_DC_AdvancedConsole {
            get {
                return ResourceManager.GetString("LIC_DC_AdvancedConsole", resourceCulture);
            }
        }
        
        public static string LIC_DC_CON_Binary_Stream {
            get {
                return ResourceManager.GetString("LIC_DC_CON_Binary_Stream", resourceCulture);
            }
        }
        
        public static string LIC_DC_CON_Vicinity {
            get {
                return ResourceManager.GetString("LIC_DC_CON_Vicinity", resourceCulture);
            }
        }
        
        public static string LIC_DC_Console {
            get {
                return ResourceManager.GetString("LIC_DC_Console", resourceCulture);
            }
        }
        
        public static string LIC_DC_ExtendedWarehouse {
            get {
                return ResourceManager.GetString("LIC_DC_ExtendedWarehouse", resourceCulture);
            }
        }
        
        public static string LIC_DC_Mobile {
            get {
                return ResourceManager.GetString("LIC_DC_Mobile", resourceCulture);
            }
        }
        
        public static string LIC_DC_SUB_Essentials {
            get {
                return ResourceManager.GetString("LIC_DC_SUB_Essentials", resourceCulture);
            }
        }
        
        public static string LIC_DC_SUB_Warehouse {
            get {
                return ResourceManager.GetString("LIC_DC_SUB_Warehouse", resourceCulture);
            }
        }
        
        public static string LIC_DC_WarehouseManagement {
            get {
                return ResourceManager.GetString("LIC_DC_WarehouseManagement", resourceCulture);
            }
        }
        
        public static string LIC_Key_Gen_Error {
            get {
                return ResourceManager.GetString("LIC_Key_Gen_Error", resourceCulture);
            }
        }
        
        public static string LIC_License_Expired {
            get {
                return ResourceManager.GetString("LIC_License_Expired", resourceCulture);
            }
        }
        
        public static string LIC_License_Id_Does_Not_Exist {
            get {
                return ResourceManager.GetString("LIC_License_Id_Does_Not_Exist", resourceCulture);
            }
        }
        
        public static string LIC_License_Valid {
            get {
                return ResourceManager.GetString("LIC_License_Valid", resourceCulture);
            }
        }
        
        public static string LIC_License_Voided {
            get {
                return ResourceManager.GetString("LIC_License_Voided", resourceCulture);
            }
        }
        
        public static string LIC_Missing_SAC {
            get {
                return ResourceManager.GetString("LIC_Missing_SAC", resourceCulture);
            }
        }
        
        public static string LIC_PAC_Already_Used {
            get {
                return ResourceManager.GetString("LIC_PAC_Already_Used", resourceCulture);
            }
        }
        
        public static string LIC_PAC_No_Licenses_Created {
            get {
                return ResourceManager.GetString("LIC_PAC_No_Licenses_Created", resourceCulture);
            }
        }
        
        public static string LIC_PAC_Not_Found {
            get {
                return ResourceManager.GetString("LIC_PAC_Not_Found", resourceCulture);
            }
        }
        
        public static string LIC_Package_Deleted {
            get {
                return ResourceManager.GetString("LIC_Package_Deleted", resourceCulture);
            }
        }
        
        public static string LIC_Package_Not_Found {
            get {
                return ResourceManager.GetString("LIC_Package_Not_Found", resourceCulture);
            }
        }
        
        public static string LIC_PackageLine_Deleted {
            get {
                return ResourceManager.GetString("LIC_PackageLine_Deleted", resourceCulture);
            }
        }
        
        public static string LIC_PackageLine_NotFound {
            get {
                return ResourceManager.GetString("LIC_PackageLine_NotFound", resourceCulture);
            }
        }
        
        public static string LIC_Process_Performance {
            get {
                return ResourceManager.GetString("LIC_Process_Performance", resourceCulture);
            }
        }
        
        public static string LIC_SAC_Already_Active {
            get {
                return ResourceManager.GetString("LIC_SAC_Already_Active", resourceCulture);
            }
        }
        
        public static string LIC_SAC_Deleted {
            get {
                return ResourceManager.GetString("LIC_SAC_Deleted", resourceCulture);
            }
        }
        
        public static string LIC_SAC_Not_Found {
            get {
                return ResourceManager.GetString("LIC_SAC_Not_Found", resourceCulture);
            }
        }
        
        public static string LIC_SAC_Not_Provided {
            get {
                return ResourceManager.GetString("LIC_SAC_Not_Provided", resourceCulture);
            }
        }
        
        public static string LIC_SAC_Not_Valid {
            get {
                return ResourceManager.GetString("LIC_SAC_Not_Valid", resourceCulture);
            }
        }
        
        public static string LIC_Software_Deleted {
            get {
                return ResourceManager.GetString("LIC_Software_Deleted", resourceCulture);
            }
        }
        
        public static string LIC_Software_Not_Found {
            get {
                return ResourceManager.GetString("LIC_Software_Not_Found", resourceCulture);
            }
        }
        
        public static string LIC_SoftwareModule_Deleted {
            get {
                return ResourceManager.GetString("LIC_SoftwareModule_Deleted", resourceCulture);
            }
        }
        
        public static string LIC_SoftwareModule_NotFound {
            get {
                return ResourceManager.GetString("LIC_SoftwareModule_NotFound", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_AutoGlass {
            get {
                return ResourceManager.GetString("LIC_SPGP_AutoGlass", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_BusinessRules {
            get {
                return ResourceManager.GetString("LIC_SPGP_BusinessRules", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_AutomationAgent {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_AutomationAgent", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_AutomationAgent_ChannelAdvisor {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_AutomationAgent_ChannelAdvisor", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_AutomationAgent_CommerceV3 {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_AutomationAgent_CommerceV3", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_AutomationAgent_Magento {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_AutomationAgent_Magento", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_AutomationAgent_Shopify {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_AutomationAgent_Shopify", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_Avalara {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_Avalara", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_Binary_Stream {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_Binary_Stream", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_BlueMoon {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_BlueMoon", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_CaseTracker {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_CaseTracker", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_Dispatch {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_Dispatch", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_EDI {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_EDI", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_Intact {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_Intact", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_IntactEnhancement {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_IntactEnhancement", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_KwikTag {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_KwikTag", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_Pacejet {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_Pacejet", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_Payfabric {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_Payfabric", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_Square {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_Square", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_Telesales {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_Telesales", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_ThomsonReuters {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_ThomsonReuters", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_Wennsoft {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_Wennsoft", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_CON_WorkWave {
            get {
                return ResourceManager.GetString("LIC_SPGP_CON_WorkWave", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_Configurator {
            get {
                return ResourceManager.GetString("LIC_SPGP_Configurator", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_Cylinders {
            get {
                return ResourceManager.GetString("LIC_SPGP_Cylinders", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_DistributionBOM {
            get {
                return ResourceManager.GetString("LIC_SPGP_DistributionBOM", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_Manufacturing {
            get {
                return ResourceManager.GetString("LIC_SPGP_Manufacturing", resourceCulture);
            }
        }
        
        public static string LIC_SPGP_Web {
            get {
                return ResourceManager.GetString("LIC_SPGP_Web", resourceCulture);
            }
        }
        
        public static string LIC_SPM_CustomerLookup {
            get {
                return ResourceManager.GetString("LIC_SPM_CustomerLookup", resourceCulture);
            }
        }
        
        public static string LIC_SPM_InventoryLookup {
            get {
                return ResourceManager.GetString("LIC_SPM_InventoryLookup", resourceCulture);
            }
        }
        
        public static string LIC_SPM_PurchaseOrderLookup {
            get {
                return ResourceManager.GetString("LIC_SPM_PurchaseOrderLookup", resourceCulture);
            }
        }
        
        public static string LIC_SPM_SalesDocumentEntry {
            get {
                return ResourceManager.GetString("LIC_SPM_SalesDocumentEntry", resourceCulture);
            }
        }
        
        public static string LIC_SPM_SalesDocumentLookup {
            get {
                return ResourceManager.GetString("LIC_SPM_SalesDocumentLookup", resourceCulture);
            }
        }
        
        public static string LIC_SPM_SalesMonitor {
            get {
                return ResourceManager.GetString("LIC_SPM_SalesMonitor", resourceCulture);
            }
        }
        
        public static string LIC_SPM_VendorLookup {
            get {
                return ResourceManager.GetString("LIC_SPM_VendorLookup", resourceCulture);
            }
        }
        
        public static string LIC_SUB_AutomationAgent_Core {
            get {
                return ResourceManager.GetString("LIC_SUB_AutomationAgent_Core", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Binary_Stream_MEM {
            get {
                return ResourceManager.GetString("LIC_SUB_Binary_Stream_MEM", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Blue_Moon {
            get {
                return ResourceManager.GetString("LIC_SUB_Blue_Moon", resourceCulture);
            }
        }
        
        public static string LIC_SUB_COM_Enterprise {
            get {
                return ResourceManager.GetString("LIC_SUB_COM_Enterprise", resourceCulture);
            }
        }
        
        public static string LIC_SUB_COM_Essentials {
            get {
                return ResourceManager.GetString("LIC_SUB_COM_Essentials", resourceCulture);
            }
        }
        
        public static string LIC_SUB_COM_Professional {
            get {
                return ResourceManager.GetString("LIC_SUB_COM_Professional", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Credit_Card_Processing {
            get {
                return ResourceManager.GetString("LIC_SUB_Credit_Card_Processing", resourceCulture);
            }
        }
        
        public static string LIC_SUB_CRM {
            get {
                return ResourceManager.GetString("LIC_SUB_CRM", resourceCulture);
            }
        }
        
        public static string LIC_SUB_CRM_Essentials {
            get {
                return ResourceManager.GetString("LIC_SUB_CRM_Essentials", resourceCulture);
            }
        }
        
        public static string LIC_SUB_CUT_Intelligence {
            get {
                return ResourceManager.GetString("LIC_SUB_CUT_Intelligence", resourceCulture);
            }
        }
        
        public static string LIC_SUB_EDI_Enterprise {
            get {
                return ResourceManager.GetString("LIC_SUB_EDI_Enterprise", resourceCulture);
            }
        }
        
        public static string LIC_SUB_EDI_Essentials {
            get {
                return ResourceManager.GetString("LIC_SUB_EDI_Essentials", resourceCulture);
            }
        }
        
        public static string LIC_SUB_EDI_Professional {
            get {
                return ResourceManager.GetString("LIC_SUB_EDI_Professional", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Enterprise {
            get {
                return ResourceManager.GetString("LIC_SUB_Enterprise", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Equipment {
            get {
                return ResourceManager.GetString("LIC_SUB_Equipment", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Essentials {
            get {
                return ResourceManager.GetString("LIC_SUB_Essentials", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Fedex {
            get {
                return ResourceManager.GetString("LIC_SUB_Fedex", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Light_Manufacturing {
            get {
                return ResourceManager.GetString("LIC_SUB_Light_Manufacturing", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Pricing {
            get {
                return ResourceManager.GetString("LIC_SUB_Pricing", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Professional {
            get {
                return ResourceManager.GetString("LIC_SUB_Professional", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Purchasing {
            get {
                return ResourceManager.GetString("LIC_SUB_Purchasing", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Resources {
            get {
                return ResourceManager.GetString("LIC_SUB_Resources", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Returns_Tracker {
            get {
                return ResourceManager.GetString("LIC_SUB_Returns_Tracker", resourceCulture);
            }
        }
        
        public static string LIC_SUB_UPS {
            get {
                return ResourceManager.GetString("LIC_SUB_UPS", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Workflow_And_Profit_Engine_Essential {
            get {
                return ResourceManager.GetString("LIC_SUB_Workflow_And_Profit_Engine_Essential", resourceCulture);
            }
        }
        
        public static string LIC_SUB_Workflow_And_Profit_Engine_Professional {
            get {
                return ResourceManager.GetString("LIC_SUB_Workflow_And_Profit_Engine_Professional", resourceCulture);
            }
        }
        
        public static string LIC_Valid_Version_String {
            get {
                return ResourceManager.GetString("LIC_Valid_Version_String", resourceCulture);
            }
        }
        
        public static string TBL_CUSTOMER {
            get {
                return ResourceManager.GetString("TBL_CUSTOMER", resourceCulture);
            }
        }
        
        public static string TBL_DEVICEACTIVATION {
            get {
                return ResourceManager.GetString("TBL_DEVICEACTIVATION", resourceCulture);
            }
        }
        
        public static string TBL_LICENSE {
            get {
                return ResourceManager.GetString("TBL_LICENSE", resourceCulture);
            }
        }
        
        public static string TBL_LICENSEASSIGNMENT {
            get {
                return ResourceManager.GetString("TBL_LICENSEASSIGNMENT", resourceCulture);
            }
        }
        
        public static string TBL_LICENSEAUDIT {
            get {
                return ResourceManager.GetString("TBL_LICENSEAUDIT", resourceCulture);
            }
        }
        
        public static string TBL_LICENSELINK {
            get {
                return ResourceManager.GetString("TBL_LICENSELINK", resourceCulture);
            }
        }
        
        public static string TBL_LICENSELINKVIEW {
            get {
                return ResourceManager.GetString("TBL_LICENSELINKVIEW", resourceCulture);
            }
        }
        
        public static string TBL_LICENSEVIEW {
            get {
                return ResourceManager.GetString("TBL_LICENSEVIEW", resourceCulture);
            }
        }
        
        public static string TBL_PACKAGE {
            get {
                return ResourceManager.GetString("TBL_PACKAGE", resourceCulture);
            }
        }
        
        public static string TBL_PACKAGEACTIVATIONCODE {
            get {
                return ResourceManager.GetString("TBL_PACKAGEACTIVATIONCODE", resourceCulture);
            }
        }
        
        public static string TBL_PACKAGEAUDIT {
            get {
                return ResourceManager.GetString("TBL_PACKAGEAUDIT", resourceCulture);
            }
        }
        
        public static string TBL_PACKAGELINE {
            get {
                return ResourceManager.GetString("TBL_PACKAGELINE", resourceCulture);
            }
        }
        
        public static string TBL_SITEACTIVATIONCODE {
            get {
                return ResourceManager.GetString("TBL_SITEACTIVATIONCODE", resourceCulture);
            }
        }
        
        public static string TBL_SOFTWARE {
            get {
                return ResourceManager.GetString("TBL_SOFTWARE", resourceCulture);
            }
        }
        
        public static string TBL_SOFTWAREAUDIT {
            get {
                return ResourceManager.GetString("TBL_SOFTWAREAUDIT", resourceCulture);
            }
        }
        
        public static string TBL_SOFTWAREMODULE {
            get {
                return ResourceManager.GetString("TBL_SOFTWAREMODULE", resourceCulture);
            }
        }
    }
}
