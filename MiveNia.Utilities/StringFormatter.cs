/*
 * Culture-formatted strings for gross margins, money amounts, dates and quantities.
 */
using System;
using System.Globalization;

namespace MiveNia.Utilities
{
    public static class StringFormatter
    {
        public const string GROSS_MARGIN_PERCENT_FORMAT = "#,##0.00%";
        public const string GROSS_MARGIN_AMOUNT_FORMAT = "$#,##0.00";
        public const string DEFAULT_QUANTITY_FORMAT = "###,###,##0.00###;";
        public static class GeneralStringFormats
        {
            public static string Decimal = "#,##0.00";
        }
        public static string PercentToGrossMarginPercentString(decimal grossMarginPercent)
        {
            // The % specifier multiplies by 100, so the input is divided first: 25 becomes 0.25
            // and prints as 25.00%. ToGrossMarginPercentString takes the fraction form, so 0.25
            // gives the same.
            return (grossMarginPercent / 100).ToString(GROSS_MARGIN_PERCENT_FORMAT);
        }

        public static string ToGrossMarginPercentString(decimal grossMarginDecimal)
        {
            return PercentToGrossMarginPercentString(grossMarginDecimal * 100);
        }

        public static string ToGrossMarginAmountString(decimal grossMarginAmount)
        {
            return grossMarginAmount.ToString(GROSS_MARGIN_AMOUNT_FORMAT);
        }

        public static string ToDateWithoutTimeString(DateTime? timestamp)
        {
            // Builds a composite format from the culture's short date pattern; a null timestamp
            // formats as an empty string.
            return String.Format("{0:" + String.Format("{0}", DateTimeFormatInfo.CurrentInfo.ShortDatePattern) + "}", timestamp);
        }

        public static string ToDefaultQuantityFormat(decimal quantityAmount)
        {
            // Shows two to five decimals: 1234.5 prints 1,234.50, and 1.234567 prints 1.23457.
            return quantityAmount.ToString(DEFAULT_QUANTITY_FORMAT);
        }
    }
}
