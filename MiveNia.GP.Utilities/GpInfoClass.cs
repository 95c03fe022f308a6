/*
 * Lets derived classes round-trip themselves as JSON, and Deserialize overwrites fields of the
 * existing instance.
 */
using Newtonsoft.Json;

namespace MiveNia.GP.Utilities
{
	public class GpInfoClass
	{
		public virtual string Serialize()
		{
			return JsonConvert.SerializeObject(this);
		}

		public virtual void Deserialize(string serializedString)
		{
			JsonConvert.PopulateObject(serializedString, this);
		}
	}
}
