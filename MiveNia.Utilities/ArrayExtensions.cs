/*
 * Fills every slot of an array with a new default-constructed T, and leaves a null array
 * untouched.
 */
using System;

namespace MiveNia.Utilities
{
    public static class ArrayExtensions
    {
        public static void Initialize<T>(this Array array) where T : new()
        {
            if (array == null) { return; }
            for (int i = 0; i < array.Length; i++)
                array.SetValue(Activator.CreateInstance<T>(), i);
        }
    }
}
