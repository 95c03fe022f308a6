using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MiveNia.Licensing.Attributes;
using MiveNia.Licensing.Bus;
using MiveNia.Licensing.Data;
using MiveNia.Encryption.SoftActivate;
using MiveNia.Localization;

namespace MiveNia.Licensing.Misc
{
	/// <summary>
	/// Extension helpers that fill license records from signed keys and describe them as
	/// user-facing text.
	/// </summary>
	public static class ExtensionMethods
	{
		public static string ToFriendlyExpirationDateString(this ILicenseRecord rec)
		{
			// Uses the current culture's short date pattern, so the text differs between machines.
			return $"This license expires on {rec.Expiration_Date.ToShortDateString()}.";
		}

		public static string ToFriendlyQtyString(this ILicenseRecord rec,
			LicenseTypes type)
		{
			// Every other license type gets the generic quantity wording.
			if (type == LicenseTypes.ConcurrentUser)
				return $"This license is valid for up to {rec.Quantity} concurrent users.";

			return $"The quanity of licenses available is {rec.Quantity}.";
		}

		public static string ToFriendlyLicenseOverviewString(this ILicenseRecord rec,
			LicenseTypes type)
		{
			if (type == LicenseTypes.ConcurrentUser)
				return $"This license expires on {rec.Expiration_Date.ToShortDateString()}, and is valid for up to {rec.Quantity} concurrent users.";

			return $"This license expires on {rec.Expiration_Date.ToShortDateString()} and the quanity of licenses available is {rec.Quantity}.";
		}

		/// <summary>
		/// Returns a list of all modules defined by the 
		/// enum the software uses.
		/// </summary>
		/// <typeparam name="TModuleEnum"></typeparam>
		/// <param name="software"></param>
		/// <returns></returns>
		public static List<TModuleEnum> GetModules<TModuleEnum>(this SPSoftware software) where TModuleEnum : IConvertible
		{
			// Enum.GetValues returns the values sorted by their unsigned magnitude, not in
			// declaration order. The list depends only on TModuleEnum.
			return Enum.GetValues(typeof(TModuleEnum)).OfType<TModuleEnum>().ToList();
		}

		/// <summary>
		/// Manually validate a license key with SoftActivate.
		/// </summary>
		/// <param name="rec"></param>
		/// <param name="siteID"></param>
		/// <exception cref="System.Exception">If the license is not valid.</exception>
		public static void ValidateRecordWithSoftAct(this ILicenseRecord rec, string siteID)
		{
			// Standard keys are 5 groups of 6 characters plus 4 separators, 34 characters.
			// Extended keys are 6 groups plus 5 separators, 41 characters. So any key longer than
			// 34 is read with the extended template, and key length alone picks the layout.
			var validateObj = new KeyValidator(LicenseHelper.GetLicenseRecordTemplate(rec.License_Key.Length > 34));
			validateObj.SetKey(rec.License_Key);
			validateObj.SetValidationData("Site_ID", siteID);
			// On failure, nothing on the record is changed beyond what the caller already set, and
			// a plain Exception is thrown.
			if (validateObj.IsKeyValid())
			{
				// Values decoded from the signed key overwrite whatever the record held, so the
				// key is the sole source for these fields.
				rec.Software_ID = validateObj.QueryIntKeyData("Software_ID");
				rec.Module_ID = validateObj.QueryIntKeyData("Module_ID");
				rec.Quantity = validateObj.QueryIntKeyData("Quantity");
				rec.Expiration_Date = validateObj.QueryDateKeyData("Expiration_Date");
				rec.Version = new Version(validateObj.QueryIntKeyData("Version1"), validateObj.QueryIntKeyData("Version2"), validateObj.QueryIntKeyData("Version3"), validateObj.QueryIntKeyData("Version4")).ToString();

				// Stored form is "key;Validated", for example "ABC...;True". LoadFromEncryptedKey
				// splits on ';' and expects this exact two-part layout. Validated is carried
				// through as is; key validation does not set it.
				rec.License = $"{rec.License_Key};{rec.Validated}";
			}
			else
				throw new Exception("Unable to Vaildate License");
		}

		public static void CreateFromKey(this ILicenseRecord rec, string key, string siteID)
		{
			// The key must be set first, because validation reads License_Key from the record.
			rec.License_Key = key;
			ValidateRecordWithSoftAct(rec, siteID);
		}

		public static void LoadFromEncryptedKey(this ILicenseRecord rec, string siteID)
		{
			// License must contain at least one ';'. A value without it has no second element, and
			// indexing it throws.
			var encryptedData = rec.License.Split(';');
			rec.License_Key = encryptedData[0];
			// A missing or unparseable flag counts as not validated; it does not stop the load.
			if (!bool.TryParse(encryptedData[1], out var validated))
				validated = false;
			rec.Validated = validated;
			ValidateRecordWithSoftAct(rec, siteID);
		}

		public static void CreateFromKeys(this ILicenseRecord_Collection records, IEnumerable<string> keys, string siteID)
		{
			keys.ToList().ForEach(key =>
			{
				// The record is added before its key is validated. If a key throws, that record
				// stays in the collection with only License_Key set, and the remaining keys are
				// not processed.
				var newRec = records.AddNewRecord();
				CreateFromKey(newRec, key, siteID);
			});
		}

		public static string GetLocalizedName(this ILicenseRecord rec, Type moduleEnumType)
		{
			// An ID not declared in the enum still converts. The result is a numeric enum value,
			// not an exception.
			return Enum.ToObject(moduleEnumType, rec.Module_ID).GetStringValue();
		}

		/// <summary>
		/// TModuleEnum must be an enum whose underlying type is int. The boxed int is cast straight
		/// to it, and Enum.IsDefined needs the value's type to match.
		/// </summary>
		public static bool IsSubscription<TModuleEnum>(this int module)
			where TModuleEnum : struct, IConvertible
		{
			var moduleType = typeof(TModuleEnum);

			// Undefined values, including flag combinations, are reported as not a subscription.
			if (!Enum.IsDefined(moduleType, module))
				return false;

			TModuleEnum module_type = (TModuleEnum)(object)module;
			MemberInfo[] memInfo = moduleType.GetMember(module_type.ToString());
			if (memInfo == null || memInfo.Length == 0)
				return false;
			var attrs = memInfo[0].GetCustomAttributes(typeof(LicenseSubscriptionAttribute), false);
			if (attrs == null || attrs.Length == 0)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Only a value that names exactly one member can carry the attribute. Other values, such
		/// as undefined numbers, return null, and every IsXxxSubscription check below then gives
		/// false.
		/// </summary>
		private static LicenseSubscriptionAttribute GetLicenseSubscriptionAttribute(this Enum enumValue)
		{
			var memInfo = enumValue.GetType().GetMember(enumValue.ToString());
			if (memInfo == null || memInfo.Length != 1)
				return null;
			return memInfo[0].GetCustomAttribute<LicenseSubscriptionAttribute>();
		}

		/// <summary>
		/// If this module is marked as a subscription.
		/// </summary>
		/// <param name="enumValue"></param>
		/// <returns></returns>
		public static bool IsSubscription(this Enum enumValue)
		{
			var subAttr = GetLicenseSubscriptionAttribute(enumValue);
			return subAttr != null;
		}

		/// <summary>
		/// If this module is marked as a SaaS subscription.
		/// </summary>
		/// <param name="enumValue"></param>
		/// <returns></returns>
		public static bool IsSaaSSubscription(this Enum enumValue)
		{
			var subAttr = GetLicenseSubscriptionAttribute(enumValue);
			// A member without the attribute is never SaaS.
			return subAttr != null ? subAttr.IsSaaS : false;
		}

		/// <summary>
		/// If this module is marked as a concurrent user subscription.
		/// </summary>
		/// <param name="enumValue"></param>
		/// <returns></returns>
		public static bool IsConcurrentUserSubscription(this Enum enumValue)
		{
			var subAttr = GetLicenseSubscriptionAttribute(enumValue);
			// With no attribute, the lifted comparison of null against a value is false.
			return subAttr?.LicenseType == LicenseTypes.ConcurrentUser;
		}
		/// <summary>
		/// If this module is marked as a site subscription.
		/// </summary>
		/// <param name="enumValue"></param>
		/// <returns></returns>
		public static bool IsSiteSubscription(this Enum enumValue)
		{
			var subAttr = GetLicenseSubscriptionAttribute(enumValue);
			return subAttr?.LicenseType == LicenseTypes.Site;
		}
	}

	/// <summary>
	/// Lookups here swallow load errors. A failed or empty load reads as "no license", so callers
	/// get null, 0, string.Empty or false instead of an exception.
	/// </summary>
	public static class LicenseHelper
	{
		/// <summary>
		/// Get a specific license
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <returns></returns>
		private static ILicenseRecord GetLicense<TLicenseRecordCollection>(string siteID, int softwareID, int moduleID)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()

		{
			var records = new TLicenseRecordCollection();
			try { records.Load(siteID, softwareID, moduleID); }
			catch { }

			return !records.Any() ? null : records.First();
		}

		/// <summary>
		/// Get a specific license
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <param name="records"></param>
		/// <returns></returns>
		private static ILicenseRecord GetLicense<TLicenseRecordCollection>(string siteID, int softwareID, int moduleID, TLicenseRecordCollection records)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()

		{
			try { records.Load(siteID, softwareID, moduleID); }
			catch { }

			return !records.Any() ? null : records.First();
		}

		/// <summary>
		/// Get a collection of license records for a software package given a site and software ID.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <returns></returns>
		public static TLicenseRecordCollection GetLicenses<TLicenseRecordCollection>(string siteID, int softwareID)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
		{
			var license = new TLicenseRecordCollection();
			try { license.Load(siteID, softwareID, -1); }
			catch { }

			return license;
		}

		/// <summary>
		/// Get a list of all the modules that have valid licenses.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleEnumType"></param>
		/// <returns></returns>
		public static List<string> GetLicensedModuleNames<TLicenseRecordCollection>(string siteID, SPSoftware softwareID, Type moduleEnumType)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
		{
			return GetLicensedModuleNames(GetLicenses<TLicenseRecordCollection>(siteID, (int)softwareID), moduleEnumType);
		}

		/// <summary>
		/// Get a list of all the modules that have valid licenses.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="records"></param>
		/// <param name="moduleEnumType"></param>
		/// <returns></returns>
		public static List<string> GetLicensedModuleNames<TLicenseRecordCollection>(TLicenseRecordCollection records, Type moduleEnumType)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
		{
			var modNames = new List<string>();
			records.Select(mod => mod.Module_ID).ToList().ForEach(modID => modNames.Add(Enum.GetName(moduleEnumType, modID)));
			return modNames;
		}

		/// <summary>
		/// Check a license collection to see if any of the licenses are valid, and if all the licenses are valid.
		/// </summary>
		/// <param name="records"></param>
		/// <returns></returns>
		public static bool RecordsAreValid(ILicenseRecord_Collection records)
		{
			// An empty collection counts as unlicensed, not as trivially valid.
			if (!records.Any()) return false;
			return records.All(RecordIsValid);
		}

		/// <summary>
		/// Check a license to see if it's valid.
		/// </summary>
		/// <param name="record"></param>
		/// <returns></returns>
		public static bool RecordIsValid(ILicenseRecord record)
		{
			return RecordIsValid(record, out _);
		}

		/// <summary>
		/// Check a license to see if it's valid and return the error if not.
		/// </summary>
		/// <param name="record"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public static bool RecordIsValid(ILicenseRecord record, out string message)
		{
			message = "Success";
			var isValid = true;
			if (record == null)
			{
				message = "A valid license could not be found.";
				isValid = false;
			}
			else if (record.Expiration_Date < DateTime.UtcNow)
			{
				message = $"License Expired on {record.Expiration_Date.ToShortDateString()}";
				isValid = false;
			}

			return isValid;
		}

		/// <summary>
		/// Get the maximum concurrent users for a package.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <returns></returns>
		public static int GetMaxConcurrentUsers<TLicenseRecordCollection>(string siteID, SPSoftware softwareID)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> GetMaxConcurrentUsers<TLicenseRecordCollection>(siteID, softwareID, 1/*GP is 1 for the license record*/);

		/// <summary>
		/// Get the maximum concurrent users for a module.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <typeparam name="TModuleEnum"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <returns></returns>
		public static int GetMaxConcurrentUsers<TLicenseRecordCollection, TModuleEnum>(string siteID, SPSoftware softwareID, TModuleEnum moduleID)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			where TModuleEnum : IConvertible
			=> GetMaxConcurrentUsers<TLicenseRecordCollection>(siteID, softwareID, Convert.ToInt32(moduleID));

		/// <summary>
		/// Get the maximum concurrent users for a module.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <returns></returns>
		public static int GetMaxConcurrentUsers<TLicenseRecordCollection>(string siteID, SPSoftware softwareID, int moduleID)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> GetMaxConcurrentUsers<TLicenseRecordCollection>(siteID, (int)softwareID, moduleID);

		/// <summary>
		/// Get the maximum concurrent users for a module.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <returns></returns>
		public static int GetMaxConcurrentUsers<TLicenseRecordCollection>(string siteID, int softwareID, int moduleID)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
		{
			var rec = GetLicense<TLicenseRecordCollection>(siteID, softwareID, moduleID);
			return rec == null ? 0 : rec.Quantity;
		}

		/// <summary>
		/// Get the maximum concurrent users for a module.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <param name="records"></param>
		/// <returns></returns>
		public static int GetMaxConcurrentUsers<TLicenseRecordCollection>(string siteID, int softwareID, int moduleID, TLicenseRecordCollection records)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
		{
			var rec = GetLicense<TLicenseRecordCollection>(siteID, softwareID, moduleID, records);
			return rec == null ? 0 : rec.Quantity;
		}

		/// <summary>
		/// Validate that the software is licensed.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="software"></param>
		/// <returns></returns>
		public static bool IsLicensedForSoftware<TLicenseRecordCollection>(string siteID, SPSoftware software, out string message)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> IsLicensedForSoftware<TLicenseRecordCollection>(siteID, (int)software, out message);

		/// <summary>
		/// Check to see if the software has a valid license.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="software"></param>
		/// <param name="message"></param>
		/// <param name="records"></param>
		/// <returns></returns>
		public static bool IsLicensedForSoftware<TLicenseRecordCollection>(string siteID, SPSoftware software, out string message, TLicenseRecordCollection records)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> IsLicensedForSoftware(siteID, (int)software, out message, records);

		/// <summary>
		/// Validate that the software is licensed.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <returns></returns>
		public static bool IsLicensedForSoftware<TLicenseRecordCollection>(string siteID, int softwareID, out string message)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> IsLicensedForModule<TLicenseRecordCollection>(siteID, softwareID, 1/*GP is 1 for the license record*/, out message);

		/// <summary>
		/// Validate that the software is licensed.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="records"></param>
		/// <returns></returns>
		public static bool IsLicensedForSoftware<TLicenseRecordCollection>(string siteID, int softwareID, out string message, TLicenseRecordCollection records)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> IsLicensedForModule(siteID, softwareID, 1/*GP is 1 for the license record*/, out message, records);

		/// <summary>
		/// Validate that the module is licensed.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <typeparam name="TModuleEnum"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="module"></param>
		/// <returns></returns>
		public static bool IsLicensedForModule<TLicenseRecordCollection, TModuleEnum>(string siteID, SPSoftware softwareID, TModuleEnum module, out string message)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			where TModuleEnum : IConvertible
			=> IsLicensedForModule<TLicenseRecordCollection, TModuleEnum>(siteID, (int)softwareID, module, out message);

		/// <summary>
		/// Validate that the module is licensed.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <typeparam name="TModuleEnum"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="module"></param>
		/// <returns></returns>
		public static bool IsLicensedForModule<TLicenseRecordCollection, TModuleEnum>(string siteID, int softwareID, TModuleEnum module, out string message)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			where TModuleEnum : IConvertible
			=> IsLicensedForModule<TLicenseRecordCollection>(siteID, softwareID, Convert.ToInt32(module), out message);

		/// <summary>
		/// Validate that the module is licensed.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <returns></returns>
		public static bool IsLicensedForModule<TLicenseRecordCollection>(string siteID, SPSoftware softwareID, int moduleID, out string message)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> IsLicensedForModule<TLicenseRecordCollection>(siteID, (int)softwareID, moduleID, out message);

		/// <summary>
		/// Validate that the module is licensed.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <returns></returns>
		public static bool IsLicensedForModule<TLicenseRecordCollection>(string siteID, int softwareID, int moduleID, out string message)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> RecordIsValid(GetLicense<TLicenseRecordCollection>(siteID, softwareID, moduleID), out message);

		/// <summary>
		/// Validate that the module is licensed.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <param name="records"></param>
		/// <returns></returns>
		public static bool IsLicensedForModule<TLicenseRecordCollection>(string siteID, int softwareID, int moduleID, out string message, TLicenseRecordCollection records)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> RecordIsValid(GetLicense(siteID, softwareID, moduleID, records), out message);

		/// <summary>
		/// Get the license key.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <returns></returns>
		public static string GetKey<TLicenseRecordCollection>(string siteID, SPSoftware softwareID, int moduleID)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> GetKey<TLicenseRecordCollection>(siteID, (int)softwareID, moduleID);

		/// <summary>
		/// Get the license key.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <returns></returns>
		public static string GetKey<TLicenseRecordCollection>(string siteID, int softwareID, int moduleID)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
		{
			var rec = GetLicense<TLicenseRecordCollection>(siteID, softwareID, moduleID);
			return rec == null ? string.Empty : rec.License_Key;
		}

		/// <summary>
		/// Get the license key.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <param name="records"></param>
		/// <returns></returns>
		public static string GetKey<TLicenseRecordCollection>(string siteID, int softwareID, int moduleID, TLicenseRecordCollection records)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
		{
			var rec = GetLicense(siteID, softwareID, moduleID, records);
			return rec == null ? string.Empty : rec.License_Key;
		}

		/// <summary>
		/// Acquire a site license.
		/// </summary>
		/// <param name="activationCode"></param>
		/// <param name="emailAddress"></param>
		/// <param name="message"></param>
		/// <param name="siteID"></param>
		/// <returns></returns>
		public static bool AcquireSite(string activationCode, string emailAddress, out string siteID, out string message)
		{
			// On any failure, siteID is null and message holds the exception text. An empty site
			// ID from the service is treated as an invalid code.
			try
			{
				var lic = GetServiceReference();
				siteID = lic.ActivateSiteCode(activationCode, emailAddress);
				if (string.IsNullOrEmpty(siteID))
					throw new Exception("The entered activation code appears to be invalid.");
				message = "Success";
				return true;
			}
			catch (Exception ex)
			{
				siteID = null;
				message = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Grab your licenses now.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="activationCode"></param>
		/// <param name="emailAddress"></param>
		/// <param name="deviceId"></param>
		/// <returns></returns>
		public static TLicenseRecordCollection ObtainLicensesFromPackage<TLicenseRecordCollection>(string activationCode, string emailAddress, string deviceId)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
		{
			var lic = GetServiceReference();
			var keys = lic.ActivatePackageCode(activationCode, emailAddress, deviceId, out string siteID);
			var records = new TLicenseRecordCollection();
			records.CreateFromKeys(keys, siteID);
			return records;
		}

		/// <summary>
		/// Get licenses from the licensing service if the license records 
		/// cannot be retrieved from the database.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="dbObjectsExist"></param>
		/// <returns></returns>
		public static TLicenseRecordCollection ObtainLicenses<TLicenseRecordCollection>(string siteID, int softwareID, out bool dbObjectsExist)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> ObtainLicenses(siteID, softwareID, out dbObjectsExist, new TLicenseRecordCollection());

		/// <summary>
		/// Get licenses from the licensing service if the license records 
		/// cannot be retrieved from the database.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="records"></param>
		/// <param name="dbObjectsExist"></param>
		/// <returns></returns>
		public static TLicenseRecordCollection ObtainLicenses<TLicenseRecordCollection>(string siteID, int softwareID, out bool dbObjectsExist, TLicenseRecordCollection records)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
		{
			dbObjectsExist = true;

			try
			{
				// Deleting and saving also shows whether the database objects exist. If either
				// step throws, the records are built in memory only and never saved. The old rows
				// are removed before the service is called, so an exception from the service
				// leaves them removed.
				records.Delete(siteID, softwareID, -1);
				records.Save();
			}
			catch { dbObjectsExist = false; }

			var lic = GetServiceReference();
			var keys = lic.GetLicensesForSoftware(siteID, softwareID);
			records.CreateFromKeys(keys, siteID);

			if (dbObjectsExist)
				records.Save();

			return records;
		}

		/// <summary>
		/// Asynchronously get licenses from the licensing service if the license records 
		/// cannot be retrieved from the database.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <returns></returns>
		public static async Task<(TLicenseRecordCollection Records, bool DbObjectsExist)> ObtainLicensesAsync<TLicenseRecordCollection>(string siteID, int softwareID)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> await ObtainLicensesAsync(siteID, softwareID, new TLicenseRecordCollection());

		/// <summary>
		/// Asynchronously get licenses from the licensing service if the license records
		/// cannot be retrieved from the database.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="records"></param>
		/// <returns></returns>
		public static async Task<(TLicenseRecordCollection Records, bool DbObjectsExist)> ObtainLicensesAsync<TLicenseRecordCollection>(string siteID, int softwareID, TLicenseRecordCollection records)
			where TLicenseRecordCollection : ILicenseRecord_Collection
		{
			bool dbObjectsExist = true;

			try
			{
				// Same order and meaning as the synchronous version. The flag comes back in the
				// tuple because async methods cannot have out parameters.
				records.Delete(siteID, softwareID, -1);
				records.Save();
			}
			catch { dbObjectsExist = false; }

			var lic = GetServiceReference();
			var keys = await lic.GetLicensesForSoftwareAsync(siteID, softwareID);
			// Keys are validated against the same siteID they were requested for. One key that
			// fails validation throws out of this method after the delete has been saved.
			records.CreateFromKeys(keys, siteID);

			if (dbObjectsExist)
				records.Save();

			return (records, dbObjectsExist);
		}

		/// <summary>
		/// Grab the license template.
		/// </summary>
		/// <param name="useExtended"></param>
		/// <returns></returns>
		public static KeyTemplate GetLicenseRecordTemplate(bool useExtended = false)
		{
			// The data fields below fill DataSize exactly. Standard is 8+14+8+8+4×8 = 70 bits;
			// extended widens Quantity to 16 bits, giving 78. Any change to a field width or
			// offset must keep these sums and match the keys the service issues.
			var template = new KeyTemplate
			{
				NumberOfGroups = useExtended ? 6 : 5,
				CharactersPerGroup = 6,
				Encoding = LicenseKeyEncoding.Base36,
				GroupSeparator = "-",
				DataSize = useExtended ? 78 : 70,
				SignatureSize = useExtended ? 88 : 80,
				ValidationDataSize = 800
			};

			// This must be the public half of the key the license keys are signed with. Any other
			// value makes every IsKeyValid call fail.
			template.SetPublicKey("MLUgDOeE+p0=");

			template.AddDataField("Software_ID", LicenseKeyFieldType.Int, 8);
			template.AddDataField("Expiration_Date", LicenseKeyFieldType.Date, 14, 8);
			// Quantity is 8 bits in standard keys, so at most 255, and 16 bits in extended keys,
			// so at most 65535. Every later offset moves by 8 in extended keys.
			template.AddDataField("Quantity", LicenseKeyFieldType.Int, useExtended ? 16 : 8, 22);
			template.AddDataField("Module_ID", LicenseKeyFieldType.Int, 8, useExtended ? 38 : 30);
			template.AddDataField("Version1", LicenseKeyFieldType.Int, 8, useExtended ? 46 : 38);
			template.AddDataField("Version2", LicenseKeyFieldType.Int, 8, useExtended ? 54 : 46);
			template.AddDataField("Version3", LicenseKeyFieldType.Int, 8, useExtended ? 62 : 54);
			template.AddDataField("Version4", LicenseKeyFieldType.Int, 8, useExtended ? 70 : 62);

			// Site_ID is validation data, not stored data. A key passes only when the same site ID
			// it was issued for is supplied. Its 800 bits match ValidationDataSize.
			template.AddValidationField("Site_ID", LicenseKeyFieldType.Text, 800, 0);

			return template;
		}

		/// <summary>
		/// Validate the number of active users for the package.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="numOfActiveUsers"></param>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <returns></returns>
		public static bool ValidateConcurrentUserCount<TLicenseRecordCollection>(int numOfActiveUsers, string siteID, int softwareID, int moduleID)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> GetMaxConcurrentUsers<TLicenseRecordCollection>(siteID, softwareID, moduleID) >= numOfActiveUsers;

		/// <summary>
		/// Validate the number of active users for the package.
		/// </summary>
		/// <typeparam name="TLicenseRecordCollection"></typeparam>
		/// <param name="numOfActiveUsers"></param>
		/// <param name="siteID"></param>
		/// <param name="softwareID"></param>
		/// <param name="moduleID"></param>
		/// <param name="records"></param>
		/// <returns></returns>
		public static bool ValidateConcurrentUserCount<TLicenseRecordCollection>(int numOfActiveUsers, string siteID, int softwareID, int moduleID, TLicenseRecordCollection records)
			where TLicenseRecordCollection : ILicenseRecord_Collection, new()
			=> GetMaxConcurrentUsers<TLicenseRecordCollection>(siteID, softwareID, moduleID, records) >= numOfActiveUsers;

		/// <summary>
		/// A new service client is made for every call; no connection or state is shared between
		/// calls.
		/// </summary>
		private static LicensingService GetServiceReference()
			=> new LicensingService("https://license.vendor.example/");

		/// <summary>
		/// DeviceActivation from the devices created based on the user GUID.
		/// </summary>
		/// <param name="userguid"></param>
		/// <returns></returns>
		public static IEnumerable<DeviceActivation> LoadDeviceActivations(string userguid)
		{
			var lic = GetServiceReference();
			return lic.GetDeviceActivations(userguid);
		}

		/// <summary>
		/// Create a new device activation
		/// </summary>
		/// <param name="newDeviceActivation"></param>
		/// <param name="siteid"></param>
		/// <returns></returns>
		public static DeviceActivation CreateDeviceActivation(DeviceActivation newDeviceActivation, string siteid)
		{
			var lic = GetServiceReference();
			return lic.CreateDeviceActivations(newDeviceActivation, siteid);
		}

		/// <summary>
		/// Delete a device activation by ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static bool DeleteDeviceActivation(int id)
		{
			var lic = GetServiceReference();
			return lic.DeleteDeviceActivation(id);
		}

		/// <summary>
		/// Get a list of license assignments based on the site and software ID.
		/// </summary>
		/// <param name="siteid"></param>
		/// <param name="softwareid"></param>
		/// <returns></returns>
		public static IEnumerable<LicenseAssignment> LoadLicenseAssignments(string siteid, int softwareid)
		{
			var lic = GetServiceReference();
			return lic.GetLicenseAssignments(siteid, softwareid);
		}

		/// <summary>
		/// Create a new license assignment.
		/// </summary>
		/// <param name="newLicenseAssignment"></param>
		/// <returns></returns>
		public static LicenseAssignment CreateLicenseAssignment(LicenseAssignment newLicenseAssignment)
		{
			var lic = GetServiceReference();
			return lic.CreateLicenseAssignments(newLicenseAssignment);
		}

		/// <summary>
		/// Delete a license assignment by ID.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static bool DeleteLicenseAssignment(int id)
		{
			var lic = GetServiceReference();
			return lic.DeleteLicenseAssignment(id);
		}

		/// <summary>
		/// Delete all license assignments by site ID.
		/// </summary>
		/// <param name="siteid"></param>
		/// <returns></returns>
		public static bool DeleteAllLicenseAssignments(string siteid)
		{
			var lic = GetServiceReference();
			return lic.DeleteAllLicenseAssignments(siteid);
		}
	}
}
