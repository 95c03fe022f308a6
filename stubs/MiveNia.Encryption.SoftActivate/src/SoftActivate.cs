// A stand-in for the SoftActivate licence-key SDK (MiveNia.Encryption.SoftActivate), a licence-key
// vendor's library that cannot be had. It holds only the members MiveNia.Licensing calls. It
// cannot verify a key's signature, so its validator accepts no key: every licence check that
// goes through it fails, as it must without the vendor's library.

namespace MiveNia.Encryption.SoftActivate
{
	/// <summary>
	/// How the characters of a licence key encode its bits.
	/// </summary>
	public enum LicenseKeyEncoding
	{
		Base36
	}

	/// <summary>
	/// The type of a data or validation field of a licence key.
	/// </summary>
	public enum LicenseKeyFieldType
	{
		Int,
		Date,
		Text
	}

	/// <summary>
	/// The layout of a licence key: its groups, sizes, public key and fields.
	/// </summary>
	public class KeyTemplate
	{
		public int NumberOfGroups { get; set; }
		public int CharactersPerGroup { get; set; }
		public LicenseKeyEncoding Encoding { get; set; }
		public string GroupSeparator { get; set; }
		public int DataSize { get; set; }
		public int SignatureSize { get; set; }
		public int ValidationDataSize { get; set; }

		/// <summary>
		/// Sets the public key that key signatures are checked against.
		/// </summary>
		public void SetPublicKey(string publicKey)
		{
		}

		/// <summary>
		/// Adds a field stored in the key's data.
		/// </summary>
		public void AddDataField(string name, LicenseKeyFieldType type, int size)
		{
		}

		/// <summary>
		/// Adds a field stored in the key's data at the given bit offset.
		/// </summary>
		public void AddDataField(string name, LicenseKeyFieldType type, int size, int offset)
		{
		}

		/// <summary>
		/// Adds a field that is not stored in the key but must be supplied to validate it.
		/// </summary>
		public void AddValidationField(string name, LicenseKeyFieldType type, int size, int offset)
		{
		}
	}

	/// <summary>
	/// Validates a licence key against a template. The stand-in accepts no key.
	/// </summary>
	public class KeyValidator
	{
		public KeyValidator(KeyTemplate template)
		{
		}

		/// <summary>
		/// Sets the key to validate.
		/// </summary>
		public void SetKey(string key)
		{
		}

		/// <summary>
		/// Supplies the value of a validation field.
		/// </summary>
		public void SetValidationData(string fieldName, string value)
		{
		}

		/// <summary>
		/// Always false: the vendor's signature check cannot be had.
		/// </summary>
		public bool IsKeyValid()
		{
			return false;
		}

		/// <summary>
		/// Throws: no key is ever valid, so no key data can be read.
		/// </summary>
		public int QueryIntKeyData(string fieldName)
		{
			throw new InvalidOperationException("The licence key is not valid.");
		}

		/// <summary>
		/// Throws: no key is ever valid, so no key data can be read.
		/// </summary>
		public DateTime QueryDateKeyData(string fieldName)
		{
			throw new InvalidOperationException("The licence key is not valid.");
		}
	}
}
