/*
 * Validates a pending test on a blood unit and wraps the outcome in a model of warnings to show
 * and exceptions the user must override with a comment. ForUnit gathers what applies, and the
 * constructor derives the overall status from it. Clone and Equals let a caller keep a copy and
 * tell whether a later result differs.
 */
using System.Collections.Generic;
using System.Linq;
using renrelio.vbecs.Common;

namespace renrelio.vbecs.BOL
{
    public enum TestValidationStatus
    {
        None,
        NotValidated,
        ValidTest,
        Warning,
        Exception
    }

    /// <summary>
    /// A rule the test breaks that the user may override with a comment, saved as an exception.
    /// </summary>
    public record ExceptionForDisplayModel(string PromptCaption, string PromptMessage, string CannedCommentCategory)
    {
        /// <summary>
        /// Null until the user's comment is filled in. As a record member it takes part in
        /// equality, so exceptions that differ only in their comment are unequal.
        /// </summary>
        public string OverrideMessage { get; set; }
    }

    /// <summary>
    /// Outcome of validating a pending test: warnings to show and exceptions to override.
    /// </summary>
    public class TestValidationModel
    {
        internal TestValidationModel(bool validated, IEnumerable<StringResourceItem> warnings, IEnumerable<ExceptionForDisplayModel> exceptions)
        {
            UserWarningPromptList = warnings.ToList();
            ExceptionForDisplayList = exceptions.ToList();
            // Precedence runs from not validated, to any exception, to any warning, to valid. One
            // warning plus one exception gives Exception.
            TestValidationStatus = !validated ? TestValidationStatus.NotValidated
                : ExceptionForDisplayList.Any() ? TestValidationStatus.Exception
                : UserWarningPromptList.Any() ? TestValidationStatus.Warning
                : TestValidationStatus.ValidTest;
        }

        public TestValidationStatus TestValidationStatus { get; private set; }
        public IList<StringResourceItem> UserWarningPromptList { get; }
        public IList<ExceptionForDisplayModel> ExceptionForDisplayList { get; }

        public TestValidationModel Clone()
        {
            // Each exception record is copied by an empty with-expression, so setting
            // OverrideMessage on the clone leaves the original untouched. The warning list is new,
            // but its items are shared.
            return new TestValidationModel(true, UserWarningPromptList, ExceptionForDisplayList.Select(e => e with { }))
            {
                // Restores the source status, because the constructor, given true, would recompute
                // it and turn a NotValidated model with empty lists into ValidTest.
                TestValidationStatus = TestValidationStatus
            };
        }

        public override bool Equals(object obj)
        {
            // Warnings match by text alone and exceptions by record equality, both in order.
            return obj is TestValidationModel o && o.TestValidationStatus == TestValidationStatus &&
                   o.UserWarningPromptList.Select(w => w.ResString).SequenceEqual(UserWarningPromptList.Select(w => w.ResString)) &&
                   o.ExceptionForDisplayList.SequenceEqual(ExceptionForDisplayList);
        }

        public override int GetHashCode()
        {
            return TestValidationStatus.GetHashCode();
        }

        internal static TestValidationModel Valid()
        {
            return new TestValidationModel(true, new StringResourceItem[0], new ExceptionForDisplayModel[0]);
        }

        /// <summary>
        /// A test on a unit: not validated without a unit, a warning when the unit is expired and
        /// an exception when the tested ABO/Rh (if given) differs from the unit's label.
        /// </summary>
        internal static TestValidationModel ForUnit(BloodUnitModel unit, string testedAboRh)
        {
            if (unit == null)
                return new TestValidationModel(false, new StringResourceItem[0], new ExceptionForDisplayModel[0]);
            var warnings = new List<StringResourceItem>();
            var exceptions = new List<ExceptionForDisplayModel>();
            if (unit.ExpirationDate < System.DateTime.Now)
                warnings.Add(StrRes.InfoMsg.UC115.UnitExpired(unit.BloodUnitId));
            if (testedAboRh != null && testedAboRh != unit.AboRh)
                exceptions.Add(exception(StrRes.OverrideMsg.UC115.UnitAboRhDiscrepancy(testedAboRh, unit.AboRh)));
            return new TestValidationModel(true, warnings, exceptions);
        }

        internal static ExceptionForDisplayModel exception(StringResourceItem prompt)
        {
            // Every exception built here falls under the ABORH comment category.
            return new ExceptionForDisplayModel(prompt.Caption, prompt.ResString, "ABORH");
        }
    }
}
