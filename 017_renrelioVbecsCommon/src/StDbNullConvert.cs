/*
 * Each converter maps null or DBNull to a fixed empty value (Guid.Empty, empty string, 0, '\0' or
 * null) and otherwise converts the value. Utility builds on ToString to read a record status code.
 */
using System;

namespace renrelio.vbecs.Common
{
    /// <summary>
    /// Converts a database value, giving the type's empty value for DBNull.
    /// </summary>
    public static class StDbNullConvert
    {
        public static Guid ToGuid(object value)
        {
            // A Guid passes through unchanged; any other value is parsed from its text, which
            // throws FormatException when that text is not a GUID.
            return value == null || value == DBNull.Value ? Guid.Empty : value is Guid g ? g : Guid.Parse(value.ToString());
        }

        public static string ToString(object value)
        {
            return value == null || value == DBNull.Value ? string.Empty : value.ToString();
        }

        public static int ToInt32(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public static char ToChar(object value)
        {
            var text = ToString(value);
            // Keeps only the first character, so the text EST gives 'E'.
            return text.Length == 0 ? '\0' : text[0];
        }

        public static byte[] ToRowversion(object value)
        {
            return value == null || value == DBNull.Value ? null : (byte[])value;
        }
    }

    public static class Utility
    {
        /// <summary>
        /// True only for the active record status code 'A'.
        /// </summary>
        public static bool GetIsActiveStatusByStatusCode(object recordStatusCode)
        {
            // The code is trimmed and compared ignoring case, so " a " counts as active, while
            // null or DBNull gives false.
            return string.Equals(StDbNullConvert.ToString(recordStatusCode).Trim(), "A", StringComparison.OrdinalIgnoreCase);
        }
    }
}
