using System.Data;
using MiveNia.Utilities;

namespace MiveNia.GP.Utilities
{
	/// <summary>
	/// One sales document ID and its settings (SOP40200), as read by the document ID query of
	/// <see cref="GpSetupInformation"/>.
	/// </summary>
	public class GpSalesDocumentIds
	{
		/// <summary>
		/// Creates an empty instance, for example when it is rebuilt from JSON.
		/// </summary>
		public GpSalesDocumentIds()
		{
		}

		/// <summary>
		/// Creates an instance from one row of the document ID query.
		/// </summary>
		public GpSalesDocumentIds(DataRow row)
		{
			Sales_Doc_Type = row["Sales_Doc_Type"].ConvertToInt32();
			Sales_Doc_ID = row["Sales_Doc_ID"].ConvertToString().Trim();
			Next_Doc_ID1 = row["Next_Doc_ID1"].ConvertToString().Trim();
			Next_Doc_ID2 = row["Next_Doc_ID2"].ConvertToString().Trim();
			Use_Manual_Fulfillment = row["Use_Manual_Fulfillment"].ConvertToBoolean();
			Allocate_By = row["Allocate_By"].ConvertToInt32();
			Comment_ID = row["Comment_ID"].ConvertToString().Trim();
		}

		public int Sales_Doc_Type { get; set; }
		public string Sales_Doc_ID { get; set; }
		public string Next_Doc_ID1 { get; set; }
		public string Next_Doc_ID2 { get; set; }
		public bool Use_Manual_Fulfillment { get; set; }
		public int Allocate_By { get; set; }
		public string Comment_ID { get; set; }
	}
}
