/*
 * Tags an assembly or class with one or more module names; GetAttrs reads them back by reflection
 * from a type, including those inherited from its base classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiveNia.Licensing.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
    public class LicenseModuleAttribute : Attribute
    {
        public LicenseModuleAttribute(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; set; }

        /// <summary>
        /// Returns an empty list, not null, when the type carries no such attribute.
        /// </summary>
        public static List<LicenseModuleAttribute> GetAttrs(Type type)
        {
            return type.GetCustomAttributes(typeof(LicenseModuleAttribute), true).OfType<LicenseModuleAttribute>().ToList();
        }
    }
}
