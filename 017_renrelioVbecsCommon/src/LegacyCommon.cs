/*
 * Small shared pieces for the legacy code: process-wide logon state, an exception for rows changed
 * by another user, regular expressions for patient-related text, and extensions that copy a
 * sequence into an ObservableCollection or an ArrayList. The enums carry the single values used
 * elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace renrelio.vbecs.Common
{
    public enum FunctionCode
    {
        ED_SPECIMENREFLEX
    }

    public enum LockFunctions
    {
        UC_115_AUTOMATED_TEST_PERFORM_UNASSIGNED_TESTS = 115
    }

    /// <summary>
    /// The user signed on to this workstation; the start sets it at logon.
    /// </summary>
    public static class LogonUser
    {
        /// <summary>
        /// Static, so one value is shared by the whole process until it is reassigned.
        /// </summary>
        public static string LogonUserDivisionCode { get; set; }

        /// <summary>
        /// The property is get-only, but the set itself can still be changed; adding a function
        /// that is already present leaves the set unchanged.
        /// </summary>
        public static HashSet<FunctionCode> AuthorizedFunctions { get; } = new HashSet<FunctionCode>();
    }

    /// <summary>
    /// Thrown when a save finds the row changed by another user since it was read.
    /// </summary>
    public class RowVersionException : Exception
    {
        public RowVersionException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public static class RegularExpressions
    {
        /// <summary>
        /// Each call builds a new Regex. This pattern accepts exactly one capital letter followed
        /// by four digits, such as S1234; lowercase letters fail.
        /// </summary>
        public static Regex PatientInitialAndLastFour()
        {
            return new Regex(@"^[A-Z]\d{4}$");
        }

        public static Regex PatientId()
        {
            // One to eleven characters, each a digit or a hyphen. 123-45-6789 (eleven characters)
            // passes, and an empty string fails.
            return new Regex(@"^[\d-]{1,11}$");
        }

        public static Regex PatientName()
        {
            // Must start with a capital letter; the rest may be capitals, spaces, commas, periods,
            // apostrophes or hyphens, as in SMITH, JOHN.
            return new Regex(@"^[A-Z][A-Z ,.'-]*$");
        }
    }

    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            return new ObservableCollection<T>(items);
        }

        public static ArrayList ToArrayList(this IEnumerable items)
        {
            var list = new ArrayList();
            // Copies item by item, so the ArrayList is a snapshot of the sequence at the time of
            // the call.
            foreach (var item in items)
                list.Add(item);
            return list;
        }
    }
}
