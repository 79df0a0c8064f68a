using System;
using System.Reflection;

namespace Galsabex.Payments.Core.DeviceIndependent
{
    /// <summary>
    /// Device independent implementation of useful Enum methods.
    /// </summary>
    public abstract class Enum
    {
        /// <summary>
        /// Parses the specified value as the specified enum, matching case.
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object Parse(Type enumType, string value)
        {
            return Parse(enumType, value, false);
        }

        /// <summary>
        /// Parses the string as an enum of the specified type.
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="value"></param>
        /// <param name="ignoreCase"></param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException"><paramref name="enumType"/> is not an enum.</exception>
        /// <exception cref="System.ArgumentException">Requested value. <paramref name="value"/> was not found.</exception>
        public static object Parse(Type enumType, string value, bool ignoreCase)
        {
            // IgnoreCase sits in this set only, so the case-sensitive branch uses a set without
            // it.
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase;
            if (!enumType.IsEnum)
            {
                throw new System.ArgumentException("Type is not an enum.");
            }

            FieldInfo field;
            if (ignoreCase)
            {
                // Only public static fields are matched, which are exactly an enum's named
                // members; numeric strings such as "3" are never accepted.
                field = enumType.GetField(value, flags);
            }
            else
            {
                field = enumType.GetField(value, BindingFlags.Static | BindingFlags.Public);
            }


            if (field == null)
            {
                // Also reached for names that differ only in case when ignoreCase is false.
                throw new System.ArgumentException("Requested value " + value + " was not found.");
            }

            // The argument is ignored for static fields; the boxed value has the enum type.
            return field.GetValue(enumType);
        }
    }
}
