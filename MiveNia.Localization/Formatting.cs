using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PhoneNumbers;

namespace MiveNia.Localization
{
	/// <summary>
	/// Class which contains string formatting functions
	/// </summary>
	public class Formatting
	{
		private Formatting()
		{
			//Prevent class instantiation
		}

		/// <summary>
		/// Removes blank lines from a string
		/// </summary>
		/// <param name="str">The inputted multi-line string</param>
		/// <returns>Returns the input string with all blank lines removed</returns>
		public static string NoBlankLines(string str)
		{
			// Repeated because one Replace pass leaves a blank line behind when three or more
			// breaks run together.
			while (str.IndexOf("\r\n\r\n") > -1)
				str = str.Replace("\r\n\r\n", "\r\n");
			while (str.IndexOf("\n\n") > -1)
				str = str.Replace("\n\n", "\n");
			// Trim also drops any leading or trailing line breaks left by empty first or last
			// parts.
			return str.Trim();
		}

		/// <summary>
		/// Formats the given phone number appropriately for the specified region
		/// </summary>
		/// <param name="phone">The phone to be formatted</param>
		/// <param name="region">The user's preferred region code</param>
		/// <param name="backupRegion">A backup country code to be used if the phone applies to a different country than the user's desired format</param>
		/// <returns>Returns the formatted phone number if possible, or the original number</returns>
		public static string FormatPhone(string phone, string region, string backupRegion)
		{
			if (string.IsNullOrEmpty(phone))
				return String.Empty;

			//Trim off any excess spaces
			backupRegion = backupRegion.Trim();
			region = region?.Trim();

			//Remove the formatting on the phone first to simplify parsing it
			phone = UnformatPhone(phone);

			// Parsing tries the preferred region first, then the backup region with the number as
			// it was before the first extension pass.
			PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();

			//Check phone for extension
			//Have to get an example number for the region to do this task
			var example = phoneUtil.GetExampleNumber(region);

			// The unsplit number is kept for the backup region, which splits it by its own length.
			string unsplitPhone = phone;

			//Extract any extension off the phone
			ExtractExtension(ref phone, region, example);

			//Assume the backup region will be needed until the preferred region succeeds
			bool useBackupRegion = true;

			//Hold the string as we format it, so we can pass to the backup region if the preferred region gives an error
			string formattedPhone = phone;

			//If we have a region to format in, format the number
			if (!string.IsNullOrEmpty(region))
			{
				region = region.Trim();

				try
				{
					//Parse out the number, using the user preferred region code
					PhoneNumber utilPhoneNum = phoneUtil.Parse(formattedPhone, region);

					//Check to see if the number is valid
					if (phoneUtil.IsValidNumberForRegion(utilPhoneNum, region))
					{
						// INTERNATIONAL is used when the preferred region differs from the backup
						// region, which is taken as the home region.
						PhoneNumberFormat phoneFormat = PhoneNumberFormat.INTERNATIONAL;

						//If the region provided matches the backup region => Use National Format
						if (region.Equals(backupRegion))
							phoneFormat = PhoneNumberFormat.NATIONAL;

						//Format the number using the desired format
						formattedPhone = phoneUtil.Format(utilPhoneNum, phoneFormat);
						// Cleared only when the number parses and is valid for the preferred
						// region; any other outcome falls through to the backup region.
						useBackupRegion = false; //We've successfully parsed with the user's preferred region, and don't need to use the backup format now
					}
				}
				catch (NumberParseException)
				{
					//do nothing, we'll use the backup region format below
				}
			}

			// Any exception other than NumberParseException still propagates, for example a null
			// backupRegion.
			if (!useBackupRegion)
				return formattedPhone;

			//If the preferred region differs from the backup region, use INTL format
			//Otherwise (where regions are equal), always use the national format
			try
			{
				//Set the default format to parse with
				PhoneNumberFormat phoneFormat = PhoneNumberFormat.NATIONAL;

				//Check for a region => if not null or empty continue
				if (!string.IsNullOrEmpty(region) && !backupRegion.Equals(region))
					phoneFormat = PhoneNumberFormat.INTERNATIONAL;

				//Have to get an example number for the region to do this task
				example = phoneUtil.GetExampleNumber(backupRegion);

				//Extract any extension off the phone
				formattedPhone = unsplitPhone;
				ExtractExtension(ref formattedPhone, backupRegion, example);

				//Parse out the formatted phone number
				var validNum = phoneUtil.Parse(formattedPhone, backupRegion);

				//Check to see if the number is valid
				if (phoneUtil.IsValidNumberForRegion(validNum, backupRegion))
					formattedPhone = phoneUtil.Format(validNum, phoneFormat);   //Format the number
			}
			catch (NumberParseException)
			{
				//Do Nothing, we cannot format the number, but will just return the number back unaltered
			}

			//Safety return, anything past the user's set of actions should work
			return formattedPhone;
		}

		/// <summary>
		/// Extracts an extension off phone, if an extension is present
		/// </summary>
		/// <param name="phone">The number being parsed</param>
		/// <param name="region">The region used to attempt a parse of a phone extension</param>
		/// <param name="example">The example phone number provide for the specified region</param>
		private static void ExtractExtension(ref string phone, string region, PhoneNumber example)
		{
			// Without a region no example exists, so the phone is left unsplit and the base length
			// is unused.
			if (string.IsNullOrEmpty(region))
				return;

			//We assume a base length of ten numbers
			int baseLength = 10;

			// Get the Failsafe country code to default to, default to 1
			int fsCountryCode = 1;
			// When the library has no example for the region, the fallback country code is 1.
			if (example != null)
				fsCountryCode = example.CountryCode;

			//Get the number to extract from the example
			if (example != null)
			{
				// For US and CA numbers of ten or more digits the base length stays 10; other
				// regions take it from the example number.
				if (!(region.Equals("US", StringComparison.CurrentCultureIgnoreCase) || region.Equals("CA", StringComparison.CurrentCultureIgnoreCase)) || phone.Length < baseLength)
				{
					// Example: a national number 2012345678 gives 10 digits, or 11 as "0201..."
					// when the phone begins with the country code and then 0.
					string countryNumber = Convert.ToString(example.NationalNumber);

					//Check to see if the phone has a leading zero (0)
					//For these cases, phone = "[CountryCode]0[7-Digit Phone No.]"
					//We then add an extra leading zero (0), to account for the very first index occurrence
					if (phone.StartsWith(string.Format("{0}0", example.CountryCode)))
						countryNumber = string.Format("0{0}", countryNumber);

					//Some attempts to work some magic where the phone number causes a failure.  For example if the country is africa,
					//and the phone doesn't have a country code, it will try to format it but will cause an error.  This
					//will fix the phone so that it at least starts with the correct country code as prt of the field
					// A leading country code 1 is stripped below, so it is not counted here.
					if (fsCountryCode != 1 && phone.StartsWith(fsCountryCode.ToString()))
						countryNumber = string.Format("{0}{1}", fsCountryCode, countryNumber);

					//Set the default value for the extension to extract
					baseLength = countryNumber.Length;
				}
			}

			//Remove the leading '1' if it exists, otherwise the phone extraction will get acclamations of the extension
			//NOTE: This needs to be done outside the conditional as the non-extension phone number may start with 1
			if (phone.StartsWith("1"))
				phone = phone.Substring(1, phone.Length - 1);

			//Strip off the extension if it exists
			if (phone.Length > baseLength)
				phone = string.Format("{0} x{1}", phone.Substring(0, baseLength), phone.Substring(baseLength, phone.Length - baseLength));
		}

		/// <summary>
		/// Strips characters out of a phone number that are not digits (0-9)
		/// </summary>
		/// <param name="phone">The phone number to be stripped of non-numeric characters</param>
		/// <returns>Returns only the numeric characters of the passed argument</returns>
		public static string UnformatPhone(string phone)
		{
			//Strip the leading zeros first => otherwise we'll have extension issues
			phone = phone.TrimStart('0');
			// The empty check also covers a number made only of zeros, which trims to nothing.
			if (!string.IsNullOrEmpty(phone))
				return Regex.Replace(phone, "[^0-9]", string.Empty);

			return string.Empty; //Return an empty phone number
		}

		/// <summary>
		/// Formats all phones and fax numbers into one valid phone number
		/// </summary>
		/// <param name="phone1">The first phone number</param>
		/// <param name="phone2">The second phone number</param>
		/// <param name="phone3">The third phone number</param>
		/// <param name="fax">The fax number</param>
		/// <param name="cc">The region code</param>
		/// <param name="backupCC">The backup region code, if the first one produces errors</param>
		/// <returns>Returns all phone numbers in one formatted string => with a format of [ P/F][num], for example "P1: 123-123-1234" any blank entry will be omitted</returns>
		public static string AllPhonesAndFax(string phone1, string phone2, string phone3, string fax, string cc, string backupCC)
		{
			// Each part ends with a line break, and NoBlankLines then removes the gaps left by
			// empty parts and the trailing break.
			return NoBlankLines(
				string.Format(
					"{1}{0}{2}{0}{3}{0}{4}{0}",
					"\r\n",
                    string.IsNullOrEmpty(phone1) ? string.Empty : ("P1: " + FormatPhone(phone1, cc, backupCC)),
					string.IsNullOrEmpty(phone2) ? string.Empty : ("P2: " + FormatPhone(phone2, cc, backupCC)),
					string.IsNullOrEmpty(phone3) ? string.Empty : ("P3: " + FormatPhone(phone3, cc, backupCC)),
					string.IsNullOrEmpty(fax) ? string.Empty : ("FX: " + FormatPhone(fax, cc, backupCC))));
		}

		/// <summary>
		/// Generates a city/state/zip line for addresses
		/// </summary>
		/// <param name="city">The vendor's city</param>
		/// <param name="state">The vendor's state</param>
		/// <param name="zip">The zip code</param>
		/// <returns></returns>
		public static string CityStateZip(string city, string state, string zip)
		{
			// The comma is used only when both a city and a state or zip are present, so "Boston,
			// MA 02101" but "Boston" alone with no trailing comma.
			if(string.IsNullOrWhiteSpace(city) || (state + zip).Trim() == string.Empty)
				return string.Format("{0} {1} {2}", city, state, zip).Trim();
			return string.Format("{0}, {1} {2}", city, state, zip).Trim();
		}

		/// <summary>
		/// Creates an address string containing the country
		/// </summary>
		public static string FullAddress(string preLine, string addr1, string addr2, string addr3, string city, string state, string zip, string country, string phone, string fax, string cc, string backupCC)
		{
			// The short block is built first so the country always sits on the line after the city
			// line.
			var sb = new StringBuilder(AddressShort(preLine, addr1, addr2, addr3, city, state, zip));
			sb.Append("\r\n");
			sb.Append(country);
			if (!string.IsNullOrEmpty(phone))
			{
				sb.Append("\r\nP: ");
				sb.Append(FormatPhone(phone, cc, backupCC));
			}
			if (!string.IsNullOrEmpty(fax))
			{
				sb.Append("\r\nF: ");
				sb.Append(FormatPhone(fax, cc, backupCC));
			}
			return NoBlankLines(sb.ToString());
		}

		/// <summary>
		/// Creates an address string without the country
		/// </summary>
		public static string AddressShort(string preLine, string addr1, string addr2, string addr3, string city, string state, string zip)
		{
			var sb = new StringBuilder();
			// Only null skips the pre line; an empty string adds a blank line that NoBlankLines
			// then removes.
			if (preLine != null)
			{
				sb.Append(preLine);
				sb.Append("\r\n");
			}
			sb.Append(addr1);
			sb.Append("\r\n");
			sb.Append(addr2);
			sb.Append("\r\n");
			sb.Append(addr3);
			sb.Append("\r\n");
			// Blank address lines are left in and collapsed afterwards, so callers can pass empty
			// or null parts freely.
			sb.Append(CityStateZip(city, state, zip));
			return NoBlankLines(sb.ToString());
		}
	}
}
