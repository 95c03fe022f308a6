using System;

namespace MiveNia.Utilities
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Puts a new T in every slot. A null array is ignored. The element type must accept T, or
        /// SetValue throws.
        /// </summary>
        public static void Initialize<T>(this Array a) where T : new()
        {
            if (a == null) { return; }
            for (int i = 0; i < a.Length; i++)
                a.SetValue(Activator.CreateInstance<T>(), i);
        }
    }
}
