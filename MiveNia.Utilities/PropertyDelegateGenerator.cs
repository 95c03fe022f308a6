using System;
using System.Reflection;

namespace MiveNia.Utilities
{
    /// <summary>
    /// Builds untyped accessor delegates. Reflection runs once, when a delegate is created, so
    /// create each delegate once and reuse it.
    /// </summary>
    public class PropertyDelegateGenerator
    {
        private enum PropertyAction
        {
            CreateGetterGeneric,
            CreateSetterGeneric
        }

        /// <summary>
        /// Calling the returned delegate casts the instance to the declaring type and the value to
        /// the property type. A wrong type throws InvalidCastException, and null for a value-type
        /// property throws on unboxing.
        /// </summary>
        public static Action<object, object> CreateSetter(PropertyInfo property)
        {
            return Invoker<Action<object, object>>(property, PropertyAction.CreateSetterGeneric);
        }

        // Make a property setter delegate using CLR's dynamism
        public static Action<object, object> CreateSetterGeneric<T, V>(MethodInfo setter) where T : class
        {
            // First we got to have a delegate of the property setter using the type information upfront
            var setterTypedDelegate = (Action<T, V>)Delegate.CreateDelegate(typeof(Action<T, V>), setter);

            // Now we afford the conversion of the received parameters insto their original types
            Action<object, object> setterDelegate = (instance, value) => setterTypedDelegate((T)instance, (V)value);

            // Let the world play with this dynamically created delegate
            return setterDelegate;
        }

        /// <summary>
        /// Returns null when the property has no public getter. Only public accessors are found.
        /// </summary>
        public static Func<object, object> CreateGetter(PropertyInfo property)
        {
            return Invoker<Func<object, object>>(property, PropertyAction.CreateGetterGeneric);
        }

        // Make a property getter delegate using CLR's dynamism
        public static Func<object, object> CreateGetterGeneric<T, V>(MethodInfo getter) where T : class
        {
            // First we got to have a delegate of the property's getter using the type information upfront
            var getterTypedDelegate = (Func<T, V>)Delegate.CreateDelegate(typeof(Func<T, V>), getter);

            // Now we afford the conversion of the received parameters insto their original types
            Func<object, object> getterDelegate = instance => getterTypedDelegate((T)instance);

            // Let the world play with this dynamically created delegate
            return getterDelegate;
        }

        /// <summary>
        /// Each PropertyAction member name must exactly match a generic method name on this class,
        /// because GetMethod looks the method up by that name.
        /// </summary>
        private static TResult Invoker<TResult>(PropertyInfo property, PropertyAction act)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            MethodInfo accessor = null;

            switch (act)
            {
                case PropertyAction.CreateGetterGeneric:
                    accessor = property.GetGetMethod();
                    break;
                case PropertyAction.CreateSetterGeneric:
                    accessor = property.GetSetMethod();
                    break;
            }

            // A missing or non-public accessor gives a null delegate rather than an exception.
            if (accessor == null)
            {
                return default(TResult);
            }

            // The created getter delegate will treat any property as they were
            // type-agnostic, making easier to deal with property setters later
            return (TResult)typeof(PropertyDelegateGenerator).GetMethod(act.ToString())
                         .MakeGenericMethod(property.DeclaringType, property.PropertyType)
                         .Invoke(null, new object[] { accessor });
        }
    }

    /// <summary>
    /// Forwards to PropertyDelegateGenerator and is kept only for existing callers.
    /// </summary>
    [Obsolete("Use PropertyDelegateGenerator instead.")]
    public static class PropertySetterDelegateGenerator
    {
        [Obsolete("Use PropertyDelegateGenerator.CreateSetter(PropertyInfo property) instead.")]
        public static Action<object, object> CreateSetter(PropertyInfo property)
        {
            return PropertyDelegateGenerator.CreateSetter(property);
        }

        // Make a property setter delegate using CLR's dynamism
        [Obsolete("Use PropertyDelegateGenerator.CreateSetterGeneric<T, V>(MethodInfo setter) instead.")]
        public static Action<object, object> CreateSetterGeneric<T, V>(MethodInfo setter) where T : class
        {
            return PropertyDelegateGenerator.CreateSetterGeneric<T, V>(setter);
        }
    }
}
