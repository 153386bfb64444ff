/*
 * Declares attributes that attach notes text to enum members. Extension methods read an enum
 * value's Description or EnumNotes attribute through reflection on the field of the same name.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace VBECS.ClientDomain.Extensions
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumNotesAttribute : Attribute
    {
        public EnumNotesAttribute(string notes) { Notes = notes; }

        public string Notes { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ActionNotesAttribute : Attribute
    {
        public ActionNotesAttribute(string notes) { Notes = notes; }

        public string Notes { get; }
    }

    public static class EnumExtensions
    {
        /// <summary>The [Description] text of the value, or its name when it has none.</summary>
        public static string DescriptionAttr(this Enum value) =>
            attribute<DescriptionAttribute>(value)?.Description ?? value.ToString();

        /// <summary>The [EnumNotes] text of the value, or null.</summary>
        public static string EnumNotesAttr(this Enum value) => attribute<EnumNotesAttribute>(value)?.Notes;

        /// <summary>
        /// The field is looked up by the value's ToString. A value with no declared member, such as
        /// a flags combination or an undefined number, finds no field and yields null, so
        /// DescriptionAttr falls back to ToString.
        /// </summary>
        private static T attribute<T>(Enum value) where T : Attribute =>
            value.GetType().GetField(value.ToString())?.GetCustomAttribute<T>();
    }
}
