/*
 * Gross-margin arithmetic on decimals: the decimal form is a fraction of subtotal (0.25), and the
 * percent form is that times 100 (25). The helpers compose; for example, the percent method is the
 * decimal method followed by ToPercent.
 */
namespace MiveNia.Utilities
{
    public static class Math
    {
        public static decimal CalculateGrossMarginPercent(decimal subtotal, decimal cost)
        {
            return CalculateGrossMarginDecimal(subtotal, cost).ToPercent();
        }

        public static decimal CalculateGrossMarginDecimal(decimal subtotal, decimal cost)
        {
            // A zero subtotal returns 0 instead of throwing; subtotal 200 and cost 150 give 50 /
            // 200 = 0.25.
            if (subtotal != decimal.Zero)
            {
                return (subtotal - cost) / subtotal;
            }
            return decimal.Zero;
        }

        public static decimal CalculateGrossMarginDollars(decimal subtotal, decimal cost)
        {
            return subtotal - cost;
        }

        public static decimal CalculateExtGrossMarginDollars(decimal subtotal, decimal cost, decimal qty)
        {
            return CalculateExtendedAmount(CalculateGrossMarginDollars(subtotal, cost), qty);
        }

        public static decimal CalculateGrossMarginDollarsPerUnit(decimal subtotal, decimal cost, decimal qty)
        {
            if (qty == decimal.Zero)
            {
                return decimal.Zero;
            }
            return (subtotal - cost) / qty;
        }

        public static decimal CalculateExtendedAmount(decimal singleAmount, decimal quantity)
        {
            return singleAmount * quantity;
        }

        public static decimal CalculateExtPriceFromGmPercent(decimal gmPercent, decimal extCost)
        {
            // Inverts the margin formula: 25 percent on extCost 150 gives 150 / 0.75 = 200; a
            // gmPercent of 100 divides by zero and throws DivideByZeroException.
            return extCost / (decimal.One - gmPercent.PercentToDecimal());
        }

        public static decimal ToPercent(this decimal decimalFormOfPercent)
        {
            return decimalFormOfPercent * 100;
        }

        public static decimal PercentToDecimal(this decimal percent)
        {
            return percent / 100;
        }
    }
}
