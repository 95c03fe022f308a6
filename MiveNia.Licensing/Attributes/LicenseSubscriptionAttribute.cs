/*
 * Marks code with a license type and a SaaS flag, which default to ConcurrentUser and true; both
 * are fixed at construction because their setters are private.
 */
using MiveNia.Licensing.Misc;
using System;

namespace MiveNia.Licensing.Attributes
{
    public class LicenseSubscriptionAttribute : Attribute
    {
        public LicenseSubscriptionAttribute(LicenseTypes licenseType = LicenseTypes.ConcurrentUser, bool isSaaS=true)
        {
            LicenseType = licenseType;
            IsSaaS = isSaaS;
        }

        public LicenseTypes LicenseType { get; private set; }
        public bool IsSaaS { get; private set; }
    }
}
