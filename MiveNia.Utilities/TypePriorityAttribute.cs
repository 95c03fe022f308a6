/*
 * Class-level attribute holding an integer priority. Get reads it from a type, including inherited
 * ones, and returns 0 when none is found, so unmarked types rank with those marked 0.
 */
using System;

namespace MiveNia.Utilities
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TypePriorityAttribute : Attribute
    {
        private int _priority;

        public TypePriorityAttribute(int priority)
        {
            _priority = priority;
        }

        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        public static int Get(Type type)
        {
            var attributes = type.GetCustomAttributes(typeof(TypePriorityAttribute), true);
            if (attributes.Length == 0)
                return 0;
            return ((TypePriorityAttribute)attributes[0]).Priority;
        }
    }
}
