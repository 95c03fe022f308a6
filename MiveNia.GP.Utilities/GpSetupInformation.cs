using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MiveNia.Utilities;

namespace MiveNia.GP.Utilities
{
	/// <summary>
	/// Provides a class that can be used to retrieve and 
	/// access details about the GP environment.
	/// </summary>
	public class GpSetupInformation : GpInfoClass
	{
		/// <summary>
		/// Defines the cost bucket used for outsourcing costs in Manufacturing.
		/// </summary>
		public enum OutsourcingCostBucketType : short
		{
			/// <summary>
			/// -1 is what InfoSql yields when the manufacturing setup table is absent or has no row
			/// for the company.
			/// </summary>
			NotSet = -1,
			Labor = 0,
			LaborFixedOverhead = 1,
			LaborVariableOverhead = 2,
			Machine = 3,
			MachineFixedOverhead = 4,
			MachineVariableOverhead = 5
		}

		/// <summary>
		/// These three enum-backed fields start at their enum's zero value until a load sets them.
		/// </summary>
		private GPVersion _GreatPlainsVersion;
		private SalesSetupQuantityShortageOption _QuantityShortageOption;
		private SQLServerCompatibilityLevel _SQLServerCompatibilityLevel;

		private GPSetupErrorCodes _Error_Code;
		/// <summary>
		/// -1 marks that no company was loaded. A loaded row replaces it with the value from the
		/// CompanyId column.
		/// </summary>
		private int _CompanyId = -1;
		private string _CompanyName = string.Empty;
		private string _DatabaseName = string.Empty;
		private string _DefaultWarehouse = string.Empty;
		private string _DynDatabaseName = string.Empty;
		private string _EconnectVersion = string.Empty;
		private string _FunctionalCurrency = string.Empty;
		/// <summary>
		/// This stays 2 until a load. The query returns DECPLCUR minus 1 and falls back to 3-1=2
		/// when the functional currency has no row.
		/// </summary>
		private int _FunctionalCurrencyDecimals = 2;
		private string _FunctionalCurrencyFormat = string.Empty;
		private string _SOPUserDef1 = string.Empty;
		private string _SOPUserDef2 = string.Empty;
		private string _SOPUserDef3 = string.Empty;
		private string _SOPUserDef4 = string.Empty;
		private string _SOPUserDef5 = string.Empty;
		private string _SOPUserDefDate1 = string.Empty;
		private string _SOPUserDefDate2 = string.Empty;
		private string _SOPUserDefList1 = string.Empty;
		private string _SOPUserDefList2 = string.Empty;
		private string _SOPUserDefList3 = string.Empty;
		private string _SQLServer = string.Empty;
		private string _SQLServerCollationName = string.Empty;
		private string _SiteName = string.Empty;

		[Browsable(false)]
		public static GpSetupInformation Instance = new GpSetupInformation();
		/// <summary>
		/// Loaded is shared by all instances and guards every Gather call and the constructor. Any
		/// instance's load or failure flips it.
		/// </summary>
		public static bool Loaded = false;
		[ReadOnly(true), Category("Inventory"), DisplayName("Item Tracking Options")]
		public ItemTrackingOption[] ItemTrackingOptions { get; set; } = new ItemTrackingOption[0];

		/// <summary>
		/// Creates a new instance of GpSetupInformation class from a serialized string.
		/// </summary>
		public GpSetupInformation(string serialized)
		{
			this.Deserialize(serialized);
		}

		/// <summary>
		/// Creates a new instance of GpSetupInformation class populated with GP Setup Information.
		/// </summary>
		/// <param name="sqlDataConn">SQL Connection to data database.</param>
		public GpSetupInformation(SqlConnection sqlDataConn = null)
		{
			// With no connection the object stays at defaults and Loaded is cleared. The static
			// Instance initializer uses this path.
			if (sqlDataConn == null)
			{
				GpSetupInformation.Loaded = false;
				return;
			}

			// When Loaded is already true, no query runs and the new object keeps only its field
			// defaults. Examples are CompanyId -1, FunctionalCurrencyDecimals 2 and empty strings.
			if (GpSetupInformation.Loaded == true)
				return;

			//Fill GpSetupInformation model with all properties related to GP Info
			var gpInfoDataTable = FillDataTable(sqlDataConn, InfoSql);
			SetGPInfoProperties(gpInfoDataTable);

			// Each row of the sales document query becomes one entry. An empty or failed query
			// gives an empty list, not null.
			this.SalesDocumentTypes = FillDataTable(sqlDataConn, DocIdSql)
				.AsEnumerable()
				.Select(row => new GpSalesDocumentIds(row))
				.ToList();

			//Set as complete, unless the info query gave no row.

			GpSetupInformation.Loaded = gpInfoDataTable.Rows.Count > 0;

			GpSetupInformation.Instance = this;
		}

		/// <summary>
		/// This does the same work as the connection constructor but has no Loaded guard. The
		/// caller decides whether to run it. SqlException is not caught here, so it propagates
		/// instead of leaving an empty table.
		/// </summary>
		private async Task LoadSqlAsync(SqlConnection sqlDataConn, CancellationToken cancellationToken = default(CancellationToken))
		{
			//Fill GpSetupInformation model with all properties related to GP Info

			var gpInfoDataTable = await FillDataTableAsync(sqlDataConn, InfoSql, cancellationToken);

			this.SetGPInfoProperties(gpInfoDataTable);

			var gpSalesDocuments = await FillDataTableAsync(sqlDataConn, DocIdSql, cancellationToken);

			this.SalesDocumentTypes = gpSalesDocuments.AsEnumerable()
				.Select(row => new GpSalesDocumentIds(row))
				.ToList();

			//Set as complete.

			GpSetupInformation.Loaded = true;

			GpSetupInformation.Instance = this;
		}

		/// <summary>
		/// Populates the GpSetupInformation Model with properties from the table.
		/// </summary>
		/// <param name="gpDataTable">DataTable to get gp info from.</param>
		private void SetGPInfoProperties(DataTable gpDataTable)
		{
			// A failed fill comes back as an empty table, because FillDataTable swallows
			// SqlException. That case marks the load as failed but still publishes this object as
			// Instance, so callers can read Error_Code.
			if (gpDataTable == null || gpDataTable.Rows == null || gpDataTable.Rows.Count == 0)
			{
				GpSetupInformation.Loaded = false;
				GpSetupInformation.Instance = this;
				Error_Code = GPSetupErrorCodes.NoRowPositionZero;
				return;
			}

			DataRow info = gpDataTable.Rows[0];

			// Each public instance property is matched by name to a column of the first row. A
			// property with no matching column throws ArgumentException, which is swallowed below,
			// so that property keeps its previous value. To add a setting, add a column with the
			// exact property name to InfoSql.
			foreach (PropertyInfo propInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)) //Get all public properties and sets them
			{
				object value = null;
				try
				{
					// "Item" is the name reflection gives the string indexer. Reading it as a
					// column would look up a column named "Item", so it is skipped.
					if (propInfo.Name == "Item") continue;
					if (propInfo.PropertyType == typeof(bool))
					{
						// Only the trimmed text "1" counts as true. The query yields booleans as
						// '1'/'0', as bit values (which ToString renders "True"/"False"), or as an
						// empty string when sales setup has no row. So a bit column such as
						// ENABLEMULTIBIN or EXPRINST reads as false even when set.
						value = (info[propInfo.Name].ToString().Trim() == "1") ? true : false;
					}
					else if (propInfo.PropertyType == typeof(string))
					{
						value = info[propInfo.Name].ConvertToString().Trim();
					}
					else if (propInfo.PropertyType == typeof(int))
					{
						value = info[propInfo.Name].ConvertToInt32();
					}
					else if (propInfo.PropertyType == typeof(GPVersion))
					{
						// Enum.Parse accepts a name or a numeric string. The query builds this
						// value by concatenating major and minor version digits, for example 18
						// and 0 give "180". If the text matches nothing, ArgumentException is
						// caught below and the old value stays.
						value = (GPVersion)Enum.Parse(typeof(GPVersion), info[propInfo.Name].ToString().Trim());
					}
					else if (propInfo.PropertyType == typeof(SalesSetupQuantityShortageOption))
					{
						value = (SalesSetupQuantityShortageOption)Enum.Parse(typeof(SalesSetupQuantityShortageOption), info[propInfo.Name].ToString().Trim());
					}
					else if (propInfo.PropertyType == typeof(SQLServerCompatibilityLevel))
					{
						value = (SQLServerCompatibilityLevel)Enum.Parse(typeof(SQLServerCompatibilityLevel), info[propInfo.Name].ToString().Trim());
					}
					else if (propInfo.PropertyType == typeof(OutsourcingCostBucketType))
					{
						value = (OutsourcingCostBucketType)Enum.Parse(typeof(OutsourcingCostBucketType), info[propInfo.Name].ToString().Trim());
					}
					else if (propInfo.PropertyType == typeof(DateTime))
					{
						// DateTime.Parse uses the current culture. A FormatException here is not
						// an ArgumentException, so it would escape the loop. No shown column feeds
						// a DateTime property.
						value = DateTime.Parse(info[propInfo.Name].ToString().Trim());
					}
					else if (propInfo.PropertyType == typeof(ItemTrackingOption[]))
					{
						value = this.GetItemTrackingOptions(info[propInfo.Name].ConvertToString().Trim());
					}

					// A type not handled above leaves value null. Setting null on a value-type
					// property such as OutsourcingCostBucketType throws ArgumentException, so that
					// property is left unchanged. Setting null on a reference-type property such
					// as List<GpSalesDocumentIds> stores null.
					propInfo.SetValue(this, value, BindingFlags.NonPublic | BindingFlags.Instance, null, null, null);
				}
				catch (ArgumentException)
				{
					//These are only binding exceptions
				}
			}
		}

		/// <summary>
		/// The input is a comma-separated list such as "1, 2". Tokens that fail to parse are
		/// dropped silently. Leading spaces are accepted by Enum.TryParse, so " 2" parses. A null
		/// or blank string gives an empty array, never null.
		/// </summary>
		private ItemTrackingOption[] GetItemTrackingOptions(string itemTrackings)
		{
			var options = new List<ItemTrackingOption>();

			if (string.IsNullOrWhiteSpace(itemTrackings))
				return options.ToArray();

			foreach (var option in itemTrackings.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (Enum.TryParse(option, out ItemTrackingOption type))
					options.Add(type);
			}

			return options.ToArray();
		}

		public override void Deserialize(string serializedString)
		{
			base.Deserialize(serializedString);
			// A deserialized snapshot counts as loaded, so later Gather calls return it instead of
			// querying.
			GpSetupInformation.Loaded = true;
		}

		public object this[string columnName]
		{
			get
			{
				var property = this.GetType()
				                   .GetProperty(columnName,
				                                BindingFlags.GetProperty |
				                                BindingFlags.Instance |
				                                BindingFlags.Public);

				// An unknown name returns an empty string rather than null or an exception.
				// Callers cannot tell a missing property from an empty string value.
				return property != null ?
					property.GetValue(this, BindingFlags.FlattenHierarchy |
				                            BindingFlags.Instance |
				                            BindingFlags.Public,
				                      null, null, null) :
					"";
			}
			// The private setter has the same name lookup. Unknown names are ignored without
			// error.
			private set
			{
				var property = this.GetType()
								   .GetProperty(columnName,
												BindingFlags.GetProperty |
												BindingFlags.Instance |
												BindingFlags.Public);

				if (property != null)
					property.SetValue(this, value, null);
			}
		}

		#region GpSetupInformation properties
		#region SQL Connection Properties
		/// <summary>
		/// Gets or sets the Error Code if an issue is encountered while loading the GP information
		/// </summary>
		[ReadOnly(true), Category("Error Loading"), DisplayName("Error Code")]
		public GPSetupErrorCodes Error_Code
		{
			get { return this._Error_Code; }
			set { this._Error_Code = value; }
		}

		/// <summary>
		/// Gets or sets the Name of the SQL Server Data Server.
		/// </summary>
		[ReadOnly(true), Category("Environment"), DisplayName("SQL Server")]
		public string SQLServer
		{
			get { return this._SQLServer; }
			set { this._SQLServer = value; }
		}

		/// <summary>
		/// Gets or sets the name of the SQL Server Instance.
		/// </summary>
		[ReadOnly(true), Category("Environment"), DisplayName("SQL Server Instance")]
		public string SQLServerInstance { get; set; }

		/// <summary>
		/// Gets or sets the collation name of the current database.
		/// </summary>
		[ReadOnly(true), Category("Environment"), DisplayName("SQL Server Collation Name")]
		public string SQLServerCollationName
		{
			get { return this._SQLServerCollationName; }
			set { this._SQLServerCollationName = value; }
		}

		/// <summary>
		/// Gets or sets the compatibility level of the current database.
		/// </summary>
		[ReadOnly(true), Category("Environment"), DisplayName("SQL Server Compatibility Level")]
		public SQLServerCompatibilityLevel SQLServerCompatibilityLevel
		{
			get { return this._SQLServerCompatibilityLevel; }
			set { this._SQLServerCompatibilityLevel = value; }
		}
		#endregion

		#region GP Setup Information Properties
		/// <summary>
		/// Version of Great Plains we are currently connected to.
		/// </summary>
		[ReadOnly(true), Category("Environment"), DisplayName("Great Plains Version")]
		public GPVersion GreatPlainsVersion
		{
			get { return this._GreatPlainsVersion; }
			set { this._GreatPlainsVersion = value; }
		}

		/// <summary>
		/// Great Plains Service Pack that is applied.
		/// </summary>
		[ReadOnly(true), Category("Environment"), DisplayName("Great Plains Service Pack")]
		public int GreatPlainsServicePack { get; set; }

		/// <summary>
		/// Gets or sets the Version of the current eConnect Installation.
		/// </summary>
		[ReadOnly(true), Category("Environment"), DisplayName("Econnect Version")]
		public string EconnectVersion
		{
			get { return this._EconnectVersion; }
			set { this._EconnectVersion = value; }
		}

		/// <summary>
		/// Gets or sets the name of the Dynamics (system) database
		/// </summary>
		[ReadOnly(true), Category("Environment"), DisplayName("Dynamics Database Name")]
		public string DynDatabaseName
		{
			get { return this._DynDatabaseName; }
			set { this._DynDatabaseName = value; }
		}
		/// <summary>
		/// Gets or sets the name of the current data database
		/// </summary>
		[ReadOnly(true), Category("Environment"), DisplayName("Company Database Name")]
		public string DatabaseName
		{
			get { return this._DatabaseName; }
			set { this._DatabaseName = value; }
		}

		/// <summary>
		/// The current data database friendly name
		/// </summary>
		[ReadOnly(true), Category("Company"), DisplayName("Company Name")]
		public string CompanyName
		{
			get { return this._CompanyName; }
			set { this._CompanyName = value; }
		}

		/// <summary>
		/// Gets or sets the current company id in the database
		/// </summary>
		[ReadOnly(true), Category("Company"), DisplayName("Company Id")]
		public int CompanyId
		{
			get { return this._CompanyId; }
			set { this._CompanyId = value; }
		}

		/// <summary>
		/// Gets or sets the site name
		/// </summary>
		[ReadOnly(true), Category("Environment"), DisplayName("Site Name")]
		public string SiteName
		{
			get { return this._SiteName; }
			set { this._SiteName = value; }
		}

		/// <summary>
		/// Gets or sets whether multi currency is enabled
		/// </summary>
		[ReadOnly(true), Category("Currency"), DisplayName("Multi-Currency Enabled")]
		public bool MultiCurrency { get; set; }

		/// <summary>
		/// Gets or sets the functional currency name of the current database
		/// </summary>
		[ReadOnly(true), Category("Currency"), DisplayName("Functional Currency")]
		public string FunctionalCurrency
		{
			get { return this._FunctionalCurrency; }
			set { this._FunctionalCurrency = value; }
		}

		/// <summary>
		/// Gets or sets the functional currency decimal format of the current database
		/// </summary>
		[ReadOnly(true), Category("Currency"), DisplayName("Functional Currency Format")]
		public string FunctionalCurrencyFormat
		{
			get { return this._FunctionalCurrencyFormat; }
			set { this._FunctionalCurrencyFormat = value; }
		}

		/// <summary>
		/// Gets or sets the number of decimal places the functional currency decimal format uses.
		/// </summary>
		[ReadOnly(true), Category("Currency"), DisplayName("Functional Currency Decimal Places")]
		public int FunctionalCurrencyDecimals
		{
			get { return this._FunctionalCurrencyDecimals; }
			set { this._FunctionalCurrencyDecimals = value; }
		}

		/// <summary>
		/// Site level default warehouse of the current database.
		/// </summary>
		[ReadOnly(true), Category("Company"), DisplayName("Default Warehouse")]
		public string DefaultWarehouse
		{
			get { return this._DefaultWarehouse; }
			set { this._DefaultWarehouse = value; }
		}

		/// <summary>
		/// Gets or sets a boolean indicating if the multiple bins feature is enabled.
		/// </summary>
		[ReadOnly(true), Category("Fullfillment"), DisplayName("Multi-Bin Enabled")]
		public bool MultiBinEnabled { get; set; }

		/// <summary>
		/// Enumerator representing the default shortage references in GP, stored in the SOP40100 Sales Setup Values Table.
		/// </summary>
		[ReadOnly(true), Category("Fullfillment"), DisplayName("Quantity Shortage Option")]
		public SalesSetupQuantityShortageOption QuantityShortageOption
		{
			get { return this._QuantityShortageOption; }
			set { this._QuantityShortageOption = value; }
		}
		/// <summary>
		/// Gets or sets a boolean indicating if Lot numbers can be auto assigned in GP.
		/// </summary>
		[ReadOnly(true), Category("Fullfillment"), DisplayName("Auto Assign Lot Number")]
		public bool SOPAutoAssignLotNum { get; set; }

		/// <summary>
		/// Gets or sets a boolean indicating if Serial numbers can be auto assigned in GP.
		/// </summary>
		[ReadOnly(true), Category("Fullfillment"), DisplayName("Auto Assign Serial Number")]
		public bool SOPAutoAssignSerialNum { get; set; }

		/// <summary>
		/// Define pricing source for sales documents in GP
		/// </summary>
		[ReadOnly(true), Category("Pricing"), DisplayName("Price Required In Price List")]
		public bool SOPPriceReqInPriceList { get; set; }

		#region Sales Setup References
		/// <summary>
		/// This is true when any sales document type has workflow enabled.
		/// </summary>
		[ReadOnly(true), Category("SOP Setup"), DisplayName("Advanced Distribution Enabled")]
		public bool SOPAdvancedDistributionEnabled { get; set; }

		/// <summary>
		/// Gets or sets a boolean indicating if master number tracking is enabled in the current database.
		/// </summary>
		[ReadOnly(true), Category("SOP Setup"), DisplayName("Master Number Tracking Enabled")]
		public bool SOPMasterNumTracking { get; set; }

		/// <summary>
		/// Gets or sets a boolean indicating if new rates should be check during the transfer process per document type
		/// </summary>
		[ReadOnly(true), Category("SOP Setup"), DisplayName("Search for New Rates During Transfer Process")]
		public bool SOPRecalcExchangeRates { get; set; }

		/// <summary>
		/// Gets or sets a boolean indicating if advanced taxes are used in the current database.
		/// </summary>
		[ReadOnly(true), Category("SOP Setup"), DisplayName("Use Advanced Taxes")]
		public bool Use_Advanced_Taxes { get; set; }

		/// <summary>
		/// Gets or sets the tax schedule id of the current database.
		/// </summary>
		[ReadOnly(true), Category("SOP Setup"), DisplayName("Single Taxes Tax Schedule")]
		public string Single_Taxes_Tax_Schedule { get; set; }

		/// <summary>
		/// Gets or sets the non inventory tax option.
		/// </summary>
		[ReadOnly(true), Category("SOP Setup"), DisplayName("Non Inventory Tax Option")]
		public int Non_Inventory_Tax_Option { get; set; }
		/// <summary>
		/// Gets or sets the non inventory tax schedule id of the current database.
		/// </summary>
		[ReadOnly(true), Category("SOP Setup"), DisplayName("Non Inventory Tax Schedule")]
		public string Non_Inventory_Tax_Schedule { get; set; }

		/// <summary>
		/// Gets or sets the freight tax option.
		/// </summary>
		[ReadOnly(true), Category("SOP Setup"), DisplayName("Freight Tax Option")]
		public int Freight_Tax_Option { get; set; }

		/// <summary>
		/// Gets or sets the freight tax schedule id of the current database.
		/// </summary>
		[ReadOnly(true), Category("SOP Setup"), DisplayName("Freight Tax Schedule")]
		public string Freight_Tax_Schedule { get; set; }
		/// <summary>
		/// Gets or sets the miscellaneous charge tax option.
		/// </summary>
		[ReadOnly(true), Category("SOP Setup"), DisplayName("Misc Charge Tax Option")]
		public int Misc_Charge_Tax_Option { get; set; }
		/// <summary>
		/// Gets or sets the miscellaneous charge tax schedule id.
		/// </summary>
		[ReadOnly(true), Category("SOP Setup"), DisplayName("Misc Charge Tax Schedule")]
		public string Misc_Charge_Tax_Schedule { get; set; }

		#endregion
		/// <summary>
		/// Gets or sets a boolean indicating if CardControl is enabled for the current database.
		/// </summary>
		[ReadOnly(true), Category("CardControl"), DisplayName("CardControl Enabled")]
		public bool CardControlEnabled { get; set; }
		/// <summary>
		/// Gets or sets a boolean indicating if the CardControl API is enabled for the current database.
		/// </summary>
		[ReadOnly(true), Category("CardControl"), DisplayName("CardControl API Enabled")]
		public bool CardControlAPIEnabled { get; set; }
		/// <summary>
		/// Gets or sets a boolean indicating if Manufacturing is enabled for the current database.
		/// </summary>
		[ReadOnly(true), Category("GP Modules"), DisplayName("Manufacturing Enabled")]
		public bool ManufacturingEnabled { get; set; }

		/// <summary>
		/// Gets or sets a boolean indicating if MiveNia WebAPI is installed for the current database.
		/// </summary>
		[ReadOnly(true), Category("MiveNia WebAPI"), DisplayName("MiveNia WebAPI Enabled")]
		public bool WebApiEnabled { get; set; }

		/// <summary>
		/// Gets or sets the Outsourcing Cost Bucket to be used when posting WIP to history in Manufacturing
		/// </summary>
		[ReadOnly(true), Category("Manufacturing"), DisplayName("Outsourcing Cost Bucket")]
		public OutsourcingCostBucketType OutsourcingCostBucket { get; set; }

		/// <summary>
		/// Gets or sets a boolean indicating if Extended Pricing is enabled for the current database.
		/// </summary>
		[ReadOnly(true), Category("Pricing"), DisplayName("Extended Pricing Enabled")]
		public bool SOPExtendedPricingEnabled { get; set; }

		/// <summary>
		/// Gets or sets a boolean indicating if Intrastat Tracking is enabled for the current database.
		/// </summary>
		[ReadOnly(true), Category("Inventory"), DisplayName("Intrastat Tracking Enabled")]
		public bool IntrastatTrackingEnabled { get; set; }

		#region User Defined Fields

		/// <summary>
		/// These are label texts from sales setup, not values.
		/// </summary>
		[ReadOnly(true), Category("User Defined Fields"), DisplayName("UserDefList1 Label")]
		public string SOPUserDefList1
		{
			get { return this._SOPUserDefList1; }
			set { this._SOPUserDefList1 = value; }
		}

		[ReadOnly(true), Category("User Defined Fields"), DisplayName("UserDefList2 Label")]
		public string SOPUserDefList2
		{
			get { return this._SOPUserDefList2; }
			set { this._SOPUserDefList2 = value; }
		}

		[ReadOnly(true), Category("User Defined Fields"), DisplayName("UserDefList3 Label")]
		public string SOPUserDefList3
		{
			get { return this._SOPUserDefList3; }
			set { this._SOPUserDefList3 = value; }
		}

		[ReadOnly(true), Category("User Defined Fields"), DisplayName("UserDefDate1 Label")]
		public string SOPUserDefDate1
		{
			get { return this._SOPUserDefDate1; }
			set { this._SOPUserDefDate1 = value; }
		}


		[ReadOnly(true), Category("User Defined Fields"), DisplayName("UserDefDate2 Label")]
		public string SOPUserDefDate2
		{
			get { return this._SOPUserDefDate2; }
			set { this._SOPUserDefDate2 = value; }
		}

		[ReadOnly(true), Category("User Defined Fields"), DisplayName("UserDef1 Label")]
		public string SOPUserDef1
		{
			get { return this._SOPUserDef1; }
			set { this._SOPUserDef1 = value; }
		}


		[ReadOnly(true), Category("User Defined Fields"), DisplayName("UserDef2 Label")]
		public string SOPUserDef2
		{
			get { return this._SOPUserDef2; }
			set { this._SOPUserDef2 = value; }
		}


		[ReadOnly(true), Category("User Defined Fields"), DisplayName("UserDef3 Label")]
		public string SOPUserDef3
		{
			get { return this._SOPUserDef3; }
			set { this._SOPUserDef3 = value; }
		}


		[ReadOnly(true), Category("User Defined Fields"), DisplayName("UserDef4 Label")]
		public string SOPUserDef4
		{
			get { return this._SOPUserDef4; }
			set { this._SOPUserDef4 = value; }
		}

		[ReadOnly(true), Category("User Defined Fields"), DisplayName("UserDef5 Label")]
		public string SOPUserDef5
		{
			get { return this._SOPUserDef5; }
			set { this._SOPUserDef5 = value; }
		}

		#endregion

		[Browsable(false)]
		public List<GpSalesDocumentIds> SalesDocumentTypes { get; set; }

		/// <summary>
		/// Gets or sets a boolean indicating if the Binary Stream feature is enabled for the current database.
		/// </summary>
		[ReadOnly(true), Category("GP Modules"), DisplayName("Binary Stream Enabled")]
		public bool BinaryStreamEnabled { get; set; }

		#endregion

		#endregion

		/// <summary>
		/// Gets a sql string to load sales document ids and settings
		/// </summary>
		private static string DocIdSql
		{
			get
			{
				// One row per sales document type and ID is returned, with manual fulfillment cast
				// to bit.
				return
				#region Sql
				@"SELECT [Sales_Doc_Type] = SOPTYPE
                                ,[Sales_Doc_ID] = DOCID
                                ,[Next_Doc_ID1] = USDOCID1
                                ,[Next_Doc_ID2] = USDOCID2
                                ,[Use_Manual_Fulfillment] = cast(USPFULPR AS BIT)
                                ,[Allocate_By] = ALLOCABY
                                ,[Comment_ID] = SOP40200.COMMNTID
                            FROM SOP40200(NOLOCK)";
				#endregion
			}
		}

		/// <summary>
		/// Gets the Dynamics Information Table
		/// </summary>
		private static string InfoSql
		{
			get
			{
				// This query returns a single row whose column names must equal this class's
				// property names. The SOP40100 columns are appended as the tail of the select
				// list. When SOP40100 is empty, literal defaults are used instead, which keeps the
				// column set the same.
				return
				#region Sql
				@"DECLARE @dyndbname VARCHAR(24)
                        DECLARE @dyndbVersionInfo VARCHAR(100)

                        IF (object_id('dbo.SY00100') IS NOT NULL)
                        BEGIN
                            SET @dyndbname = rtrim((
                                        SELECT TOP 1 DBNAME
                                        FROM SY00100 (NOLOCK)
                                        ))
                        END
                        ELSE
                            SET @dyndbname = 'DYNAMICS'

                        DECLARE @econnectVersion VARCHAR(50)

                        IF (object_id('dbo.taeConnectVersionInfo') IS NOT NULL) 
	                        set @econnectVersion = (select dbo.taeConnectVersionInfo())
                        ELSE
	                        set @econnectVersion = '0.0.0.0'

                        DECLARE @MultiCurrency VARCHAR(1)

                        IF (
                                (
                                    SELECT count(*)
                                    FROM CM00100 (NOLOCK)
                                    WHERE CURNCYID <> ''
                                    ) > 0
                                )
                            SET @MultiCurrency = '1'
                        ELSE
                            SET @MultiCurrency = '0'

                        DECLARE @advDist VARCHAR(1)
                        IF (
                                (
                                    SELECT count(*)
                                    FROM SOP40200 (NOLOCK)
                                    WHERE Workflowenabled = 1
                                    ) > 0
                                )
                            SET @advDist = '1'
                        ELSE
                            SET @advDist = '0'

                        DECLARE @CardControlEnabled VARCHAR(1)
                        SET @CardControlEnabled = '0'

                        IF (object_id('spcc.LicenseActivation') IS NOT NULL) 
                        BEGIN
                            IF (
                                    (
                                        SELECT count(*)
                                        FROM spcc.LicenseActivation (NOLOCK)
                                        ) > 0
                                    )
                                SET @CardControlEnabled = '1'
                        END
                        IF (object_id('spcc.LicenseRecord') IS NOT NULL) 
                        BEGIN
							IF (
                                    (
                                        SELECT count(*)
                                        FROM spcc.LicenseRecord (NOLOCK)
                                        ) > 0
                                    )
                                SET @CardControlEnabled = '1'
                        END
                        DECLARE @CardControlAPIEnabled VARCHAR(1)

                        IF (object_id('spcc.systemsetting') IS NOT NULL)
                        BEGIN
                            IF (
                                    (
                                        SELECT count(*)
                                        FROM spcc.systemsetting (NOLOCK)
                                        WHERE Settings_Name = 'CardControl_Api_Enabled'
                                        ) > 0
                                    )
                            BEGIN
                                SET @CardControlAPIEnabled = (
                                        SELECT Settings
                                        FROM spcc.systemsetting (NOLOCK)
                                        WHERE Settings_Name = 'CardControl_Api_Enabled'
                                        )
                            END
                            ELSE
                                SET @CardControlAPIEnabled = '0'
                        END
                        ELSE
                            SET @CardControlAPIEnabled = '0'

                        DECLARE @ManufacturingEnabled VARCHAR(1)
                        IF (object_id('BM010415') IS NOT NULL)
	                        SET @ManufacturingEnabled = '1'
                        ELSE
                            SET @ManufacturingEnabled = '0'

						DECLARE @BinaryStreamEnabled VARCHAR(1)
                        IF (object_id('B3900200') IS NOT NULL)
	                        SET @BinaryStreamEnabled = '1'
                        ELSE
                            SET @BinaryStreamEnabled = '0'

                        DECLARE @WebApiEnabled VARCHAR(1)
                        IF (object_id('spweb.VersionInfo') IS NOT NULL)
	                        SET @WebApiEnabled = '1'
                        ELSE
                            SET @WebApiEnabled = '0'

						DECLARE @databaseName AS VARCHAR(20)
						SET @databaseName = DB_Name()

						DECLARE @companyID as VARCHAR(10)
						DECLARE @companyName as VARCHAR(100)
						DECLARE @sqlCompanyID AS NVARCHAR(1000)
						SET @sqlCompanyID = 'select @companyIDout = CMPANYID, @companyNameOut = REPLACE(convert(CHAR, CMPNYNAM),'''''''','''') from ' + @dyndbname + '..SY01500 (nolock) where INTERID=''' + @databaseName + ''''
						EXEC sp_executesql @sqlCompanyID, N'@companyIDout as VARCHAR(10) OUTPUT, @companyNameOut as VARCHAR(100) OUTPUT', @companyIDout = @companyID OUTPUT, @companyNameOut = @companyName OUTPUT

                        DECLARE @OutsourcingCostBucket VARCHAR(10)
						IF (object_id('WPPS0114') IS NOT NULL)
						BEGIN
							SET @OutsourcingCostBucket = ISNULL(CAST((
											SELECT TOP 1 OSRCCOSTBUCKET
											FROM dbo.WPPS0114(NOLOCK)
											WHERE CMPANYID = @companyID
											) AS VARCHAR(10)), '-1')
						END
						ELSE
							SET @OutsourcingCostBucket = '-1';

						DECLARE @badCharacters table (item varchar(50))
						INSERT INTO @badCharacters(item)
						SELECT '\' UNION ALL
						SELECT '/' UNION ALL
						SELECT ':' UNION ALL
						SELECT '*' UNION ALL
						SELECT '?' UNION ALL
						SELECT '""' UNION ALL
						SELECT '<' UNION ALL
						SELECT '>' UNION ALL
						SELECT '|' 

						DECLARE @sqlSiteName nvarchar(250)
						DECLARE @siteName varchar(100)
						DECLARE @ParmDefinition nvarchar(500);
						
                        IF (@dyndbname = '')
                            RETURN

						SET @sqlSiteName = N'IF (object_id(''' + @dyndbname + '.dbo.spSystemInfo'') is not null)
                        BEGIN
							(SELECT @retvalOUT = Site_Name from ' + @dyndbname + '.dbo.spSystemInfo (nolock)) 
						END'
						
						SET @ParmDefinition = N'@retvalOUT varchar(100) OUTPUT'	

						EXEC sp_executesql @sqlSiteName, @ParmDefinition, @retvalOUT=@siteName OUTPUT
							
						IF (@siteName IS NULL OR @siteName = '')
						BEGIN
							SET @sqlSiteName = '(select @retvalOUT = SITENAME from ' + @dyndbname + '..SY03500 (nolock))'
							EXEC sp_executesql @sqlSiteName, @ParmDefinition, @retvalOUT=@siteName OUTPUT
						END						

                        SELECT @siteName = RTRIM(ISNULL(Replace(@siteName, item, '_'), '')) FROM @badCharacters

                        SELECT @siteName = ISNULL(Replace(@siteName, '''', ''''''), '')
						
                        declare @sqlinstance as nvarchar(50)
						set @sqlinstance = '''' + cast(SERVERPROPERTY('MachineName') as nvarchar(50)) + '\' + isnull(cast(SERVERPROPERTY('InstanceName') as nvarchar(50)), 'MSSQLSERVER') + ''''
												
						DECLARE @collationName as VARCHAR(200)
						DECLARE @compatibilityLevel as VARCHAR(200)

						SELECT @compatibilityLevel = compatibility_level, @collationName = collation_name
						FROM sys.databases (NOLOCK) WHERE name = @databaseName

                        DECLARE @ItemTrackingOptions AS VARCHAR(100)

                        SELECT @ItemTrackingOptions = ISNULL(RTRIM(LTRIM(STUFF((
					                        SELECT ', ' + CAST(ITMTRKOP AS VARCHAR(10))
					                        FROM (
						                        SELECT TOP 1 ITMTRKOP
						                        FROM IV00101 WITH (NOLOCK)
						                        WHERE ITMTRKOP = 1
                                                    AND INACTIVE = 0
						
						                        UNION ALL
						
						                        SELECT TOP 1 ITMTRKOP
						                        FROM IV00101 WITH (NOLOCK)
						                        WHERE ITMTRKOP = 2
                                                    AND INACTIVE = 0
						
						                        UNION ALL
						
						                        SELECT TOP 1 ITMTRKOP
						                        FROM IV00101 WITH (NOLOCK)
						                        WHERE ITMTRKOP = 3
                                                    AND INACTIVE = 0
						                        ) AS a
					                        FOR XML PATH('')
					                        ), 1, 1, ''))), '')

						DECLARE @sopSetup NVARCHAR(MAX)
                        IF (
                            (
                                SELECT count(*)
                                FROM SOP40100 (NOLOCK)
                                ) > 0
                            )
                        BEGIN

                        SET @sopSetup = N'
	                        , [DefaultWarehouse] = ss.LOCNCODE
	                        , [QuantityShortageOption] = ss.DFQTYSOP
	                        , [SOPAutoAssignLotNum] = ss.SOPALLOW_3
	                        , [SOPAutoAssignSerialNum] = ss.SOPALLOW_2
	                        , [SOPPriceReqInPriceList] = CASE WHEN ss.Prices_Not_Required_In_Pr = 0 THEN 1 ELSE 0 END
							, [SOPMasterNumTracking] = ss.TRMSTNUM
                            , [Use_Advanced_Taxes] = ss.USEADVTX
                            , [Single_Taxes_Tax_Schedule] = ss.TAXSCHID
                            , [Non_Inventory_Tax_Option] = ss.NONIVTXB
                            , [Non_Inventory_Tax_Schedule] = ss.NONIVSCH
                            , [Freight_Tax_Option] = ss.FRGTTXBL
                            , [Freight_Tax_Schedule] = ss.FRTSCHID
                            , [Misc_Charge_Tax_Option] = ss.MISCTXBL
                            , [Misc_Charge_Tax_Schedule] = ss.MSCSCHID
                            , [SOPUserDefList1]= ss.USRDFPR1
                            , [SOPUserDefList2]= ss.USRDRPR2
                            , [SOPUserDefList3]= ss.USRDRPR3
                            , [SOPUserDefDate1]= ss.USRDRPR4
                            , [SOPUserDefDate2]= ss.USRDRPR5
                            , [SOPUserDef1] = ss.USRDRPR6
                            , [SOPUserDef2] = ss.USRDRPR7
                            , [SOPUserDef3] = ss.USRDRPR8
                            , [SOPUserDef4] = ss.USRDRPR9
                            , [SOPUserDef5] = ss.USRDRP10
							, [SOPRecalcExchangeRates] = ss.NEWRATES
	                        from SOP40100 as ss with (nolock)'
                        END
                        ELSE
                        BEGIN
	                        SET @sopSetup = N'
	                        , [DefaultWarehouse] = ''''
	                        , [QuantityShortageOption] = ''0''
	                        , [SOPAutoAssignLotNum] = ''''
	                        , [SOPAutoAssignSerialNum] = ''''
	                        , [SOPPriceReqInPriceList] = ''''
							, [SOPMasterNumTracking] = ''''
                            , [Use_Advanced_Taxes] = ''0''
                            , [Single_Taxes_Tax_Schedule] = ''''
                            , [Non_Inventory_Tax_Option] = ''0''
                            , [Non_Inventory_Tax_Schedule] = ''''
                            , [Freight_Tax_Option] = ''0''
                            , [Freight_Tax_Schedule] = ''''
                            , [Misc_Charge_Tax_Option] = ''0''
                            , [Misc_Charge_Tax_Schedule] = ''''
                            , [SOPUserDefList1]= ''''
                            , [SOPUserDefList2]= ''''
                            , [SOPUserDefList3]= ''''
                            , [SOPUserDefDate1]= ''''
                            , [SOPUserDefDate2]= ''''
                            , [SOPUserDef1] = ''''
                            , [SOPUserDef2] = ''''
                            , [SOPUserDef3] = ''''
                            , [SOPUserDef4] = ''''
                            , [SOPUserDef5] = ''''
							, [SOPRecalcExchangeRates] = ''0'''
                        END

                        DECLARE @nQuery NVARCHAR(MAX)

                        SET @nQuery = 
                            N'select 
	                        [SQLServer] = (SELECT rtrim(convert(char, SERVERPROPERTY(''productversion''))) + '', '' + rtrim(convert(char, SERVERPROPERTY (''productlevel''))) + '', '' + rtrim(convert(char, SERVERPROPERTY (''edition''))))
                            , [SQLServerInstance] = ' + @sqlinstance + '
	                        , [GreatPlainsVersion] = (select top 1 convert(varchar(10), versionMajor) + convert(varchar(10), versionMinor) from ' + @dyndbname + '..DU000020 (nolock))
							, [GreatPlainsServicePack] = ISNULL((SELECT TOP 1 versionBuild FROM ' + @dyndbname + '..DU000020 as dyn (nolock) WHERE dyn.PRODID = 0 and dyn.companyID = ''' + @companyID + '''),0)
	                        , [EconnectVersion] = ''' + @econnectVersion +  '''
	                        , [DynDatabaseName] = ''' + @dyndbname + '''
							, [DatabaseName] = ''' + @databaseName + '''
							, [SQLServerCollationName] = ''' + @collationName + '''
							, [SQLServerCompatibilityLevel] = ''' + @compatibilityLevel + '''
	                        , [CompanyName] = ''' + @companyName + '''
	                        , [CompanyId] = ''' + @companyID + '''
                            , [SiteName] = ''' + @siteName + '''
	                        , [MultiCurrency] = ''' + @MultiCurrency + '''
	                        , [FunctionalCurrency] = (select rtrim(isnull(funcCurr.CURNCYID, '''')) from MC40000 as currSetup (nolock) left join ' + @dyndbname + '..MC40200 as funcCurr (nolock) on funcCurr.CURNCYID=currSetup.FUNLCURR)
	                        , [FunctionalCurrencyFormat] = (select cast(replace(rtrim(''#,##0 '' + substring(''00000'',1, isnull((select top 1 DECPLCUR-1 from ' + @dyndbname + '..MC40200 as a join MC40000 as b on a.CURRNIDX=b.FUNCRIDX), 2))), '' '', ''.'') as varchar(15)) from MC40000 as currSetup (nolock) left join ' + @dyndbname + '..MC40200 as funcCurr (nolock) on funcCurr.CURNCYID=currSetup.FUNLCURR)
	                        , [FunctionalCurrencyDecimals] = (select cast(isnull(funcCurr.DECPLCUR ,3)-1 as char) from MC40000 as currSetup (nolock) left join ' + @dyndbname + '..MC40200 as funcCurr (nolock) on funcCurr.CURNCYID=currSetup.FUNLCURR)
	                        , [MultiBinEnabled] = (select ENABLEMULTIBIN from IV40100 (nolock))
	                        , [CardControlEnabled] = ' + @CardControlEnabled + ' 
	                        , [CardControlAPIEnabled] = ' + @CardControlAPIEnabled + '
	                        , [SOPAdvancedDistributionEnabled] = ' + @advDist + '
                            , [SOPExtendedPricingEnabled] = (select EXPRINST from ' + @dyndbname + '..SY05501 (nolock) where CMPANYID=''' + @companyID + ''')
                            , [IntrastatTrackingEnabled] = (select (CASE WHEN Company_Options & 65536 *  1024 > 0 THEN 1 ELSE 0 END) from ' + @dyndbname + '..SY01500 where CMPANYID=''' + @companyID + ''')
                            , [ItemTrackingOptions] = ''' + @ItemTrackingOptions + '''                           
                            , [ManufacturingEnabled] = ' + @ManufacturingEnabled + '
                            , [WebApiEnabled] = ' + @WebApiEnabled + '
							, [OutsourcingCostBucket] = ' + @OutsourcingCostBucket + '
                            , [BinaryStreamEnabled] = ' + @BinaryStreamEnabled + ''
	                        + @sopSetup

	                        --print @nQuery

                        EXEC sp_executesql @Query = @nQuery";
				#endregion
			}
		}

		/// <summary>
		/// Runs the given sql and returns its results in a DataTable object form.
		/// </summary>
		/// <returns>DataTable with the results; SQL errors are written to the console
		/// and the table is returned as filled so far.
		/// </returns>
		private static DataTable FillDataTable(SqlConnection sqlDataConn, string sql)
		{
			DataTable dt = new DataTable();

			// The adapter and command are not disposed here. A SqlException leaves a partially
			// filled or empty table. The message goes to the console and nothing is rethrown.
			SqlDataAdapter da = new SqlDataAdapter(new SqlCommand(sql, sqlDataConn));
			try
			{
				// Fill opens and closes the connection itself if it is closed. If the connection
				// was already open, it is left open.
				da.Fill(dt);
			}
			catch (SqlException exc)
			{
				Console.Write(exc.Message);
			}
			return dt;
		}


		/// <summary>
		/// Gets the GP Information in a datatable form async
		/// </summary>
		/// <returns>Data Table filled with Gp Informaction</returns>
		private static async Task<DataTable> FillDataTableAsync(SqlConnection sqlDataConn, string sql, CancellationToken cancellationToken = default(CancellationToken))
		{
			var dt = new DataTable();

			using (var cmd = new SqlCommand(sql, sqlDataConn))
			{
				// ExecuteReaderAsync needs an open connection. Unlike Fill, it does not open one.
				using (var reader = await cmd.ExecuteReaderAsync(cancellationToken))
				{
					// DataTable.Load reads only the first result set, which is why InfoSql must
					// end in exactly one SELECT.
					dt.Load(reader);
				}
			}

			return dt;
		}

		/// <summary>
		/// Gathers GP Environment and Setup Information based on the SQL Database used when
		/// instantiated.  Inlcudes selectable fields from the following SQL
		/// Tables: DYNAMICS..DU000020, SOP40100
		/// </summary>
		/// <param name="sqlDataConn">SQL Connection Object</param>
		/// <returns>A GpSetupInformation object populated with GP Infomation, or an empty one if no connection was given.</returns>
		public static GpSetupInformation GatherSetupInformation(SqlConnection sqlDataConn)
		{
			// If a load is already done, the loaded Instance is returned as it is. ResetGpInformation
			// clears Loaded first, so the next call runs the queries again.
			if (sqlDataConn != null && GpSetupInformation.Loaded == true)
				return GpSetupInformation.Instance;

			return GpSetupInformation.Instance = new GpSetupInformation(sqlDataConn);
		}

		/// <summary>
		/// Gathers GP Environment and Setup Information based on the SQL Database used when
		/// instantiated.  Inlcudes selectable fields from the following SQL
		/// Tables: DYNAMICS..DU000020, SOP40100
		/// </summary>
		/// <param name="sqlDataConn">SQL Connection Object</param>
		/// <returns>The current GpSetupInformation instance, populated with GP Infomation when it was not loaded yet.</returns>
		public static async Task<GpSetupInformation> GatherSetupInformationAsync(SqlConnection sqlDataConn, CancellationToken cancellationToken = default(CancellationToken))
		{
			// A null connection clears Loaded but returns whatever Instance currently holds, which
			// may be previously loaded data.
			if (sqlDataConn == null)
			{
				GpSetupInformation.Loaded = false;
				return GpSetupInformation.Instance;
			}

			// Loaded is a static field with no locking. Two concurrent first calls can both pass
			// this check and both load, and whichever finishes last becomes Instance.
			if (GpSetupInformation.Loaded == true)
				return GpSetupInformation.Instance;

			// A fresh instance is published before loading finishes. Readers of Instance during
			// the await see default values until the load completes.
			GpSetupInformation.Instance = new GpSetupInformation();

			await GpSetupInformation.Instance.LoadSqlAsync(sqlDataConn, cancellationToken);

			return GpSetupInformation.Instance;
		}

		/// <summary>
		/// Resets the GpSetupInformation Instance
		/// </summary>
		/// <returns>GpSetupinformation Reset</returns>
		public static GpSetupInformation ResetGpInformation()
		{
			// Loaded is cleared first so the next Gather call queries again instead of returning
			// the blank instance created here.
			GpSetupInformation.Loaded = false;
			return GpSetupInformation.Instance = new GpSetupInformation();
		}
	}
}
