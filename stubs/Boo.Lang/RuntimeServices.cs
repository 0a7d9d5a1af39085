// Stand-in for the Boo runtime (Boo.Lang.Runtime), holding only the members that src/ calls.
using System;
using System.Globalization;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        /// <summary>Boo's string + object: concatenation, with null as the empty string.</summary>
        public static string op_Addition(string lhs, object rhs) => (lhs ?? "") + ToText(rhs);

        public static string op_Addition(string lhs, string rhs) => (lhs ?? "") + (rhs ?? "");

        static string ToText(object value) => value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? "";

        /// <summary>Boo's ==: numbers compare by value, everything else by Equals, so two Types match only when exact.</summary>
        public static bool EqualityOperator(object lhs, object rhs)
        {
            if (lhs == null || rhs == null) return lhs == rhs;
            if (IsNumber(lhs) && IsNumber(rhs)) return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
            return lhs.Equals(rhs);
        }

        /// <summary>Unboxes any boxed number as an int; a fraction is cut off, as a cast does.</summary>
        public static int UnboxInt32(object value)
        {
            if (value is float || value is double || value is decimal) return (int)Convert.ToDouble(value);
            return Convert.ToInt32(value);
        }

        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType.IsInstanceOfType(value)) return value;
            if (IsNumber(value) && (toType.IsPrimitive || toType == typeof(decimal))) return Convert.ChangeType(value, toType);
            throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + toType);
        }

        public static Array NewArray(Type elementType, int length) => Array.CreateInstance(elementType, length);

        static bool IsNumber(object value) => value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal;
    }
}
