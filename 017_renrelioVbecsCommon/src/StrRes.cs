/*
 * Message texts, each carried with its caption and the kind of message box that shows it.
 * StringResourceItem is immutable once built. StrRes hands out a new item on every call, grouped
 * first by kind of message and then by use case number. Methods that take parameters fill them
 * into the text with string.Format. Unless a method passes otherwise, the kind is Information and
 * the caption is VBECS.
 */
namespace renrelio.vbecs.Common
{
    /// <summary>
    /// Four kinds; the StringResourceItem constructor defaults to Information.
    /// </summary>
    public enum StringResourceType
    {
        Information,
        Confirmation,
        Warning,
        Error
    }

    /// <summary>
    /// A text of the string resources with the caption and kind of message box that shows it.
    /// </summary>
    public class StringResourceItem
    {
        /// <summary>
        /// The defaults let most items pass only their text. Error, warning and confirmation items
        /// also pass a type, and the override prompts also pass a caption.
        /// </summary>
        public StringResourceItem(string resString, StringResourceType resType = StringResourceType.Information, string caption = "VBECS")
        {
            ResString = resString;
            ResType = resType;
            Caption = caption;
        }

        /// <summary>
        /// Getter-only, set once in the constructor.
        /// </summary>
        public string ResString { get; }

        public string Caption { get; }

        public StringResourceType ResType { get; }
    }

    /// <summary>
    /// The string resources of the application, grouped by kind and use case.
    /// </summary>
    public static class StrRes
    {
        public static class HelpFiles
        {
            public static class UC115
            {
                /// <summary>
                /// Help file names, kept as items with the default type and caption.
                /// </summary>
                public static StringResourceItem AutomatedTestingPatientAboRhTab() => new StringResourceItem("Automated_Testing_Patient_ABO_Rh_Tab.htm");
                public static StringResourceItem AutomatedTestingPatientAbsTab() => new StringResourceItem("Automated_Testing_Patient_ABS_Tab.htm");
                public static StringResourceItem AutomatedTestingPatientDatTab() => new StringResourceItem("Automated_Testing_Patient_DAT_Tab.htm");
                public static StringResourceItem AutomatedTestingPatientAntigenTypingTab() => new StringResourceItem("Automated_Testing_Patient_Antigen_Typing_Tab.htm");
                public static StringResourceItem AutomatedTestingPatientXMatchTab() => new StringResourceItem("Automated_Testing_Patient_XMatch_Tab.htm");
                public static StringResourceItem AutomatedTestingPatientSelectPendingOrders() => new StringResourceItem("Automated_Testing_Select_Pending_Orders.htm");
                public static StringResourceItem AutomatedTestingBloodUnitAboRhTab() => new StringResourceItem("Automated_Testing_Blood_Unit_ABO_Rh_Tab.htm");
            }
        }

        public static class Tooltips
        {
            public static class Patient
            {
                /// <summary>
                /// Tooltip texts for the patient fields, all with the default Information type.
                /// </summary>
                public static StringResourceItem NameToolTip() => new StringResourceItem("Patient name");
                public static StringResourceItem SsnToolTip() => new StringResourceItem("Patient ID");
                public static StringResourceItem DateOfBirthToolTip() => new StringResourceItem("Patient date of birth");
                public static StringResourceItem SexToolTip() => new StringResourceItem("Patient sex");
                public static StringResourceItem AboRhToolTip() => new StringResourceItem("Patient ABO/Rh");
                public static StringResourceItem LocationToolTip() => new StringResourceItem("Patient location");
            }
        }

        public static class SysErrMsg
        {
            public static class Common
            {
                /// <summary>
                /// The action completes the sentence: the action reject tests gives "You do not
                /// have sufficient security privileges to reject tests."
                /// </summary>
                public static StringResourceItem InsufficientSecurityPrivileges(string action) =>
                    new StringResourceItem(string.Format("You do not have sufficient security privileges to {0}.", action), StringResourceType.Error);

                /// <summary>
                /// Error text for the situation that RowVersionException reports.
                /// </summary>
                public static StringResourceItem DataWasNotSavedBecauseOfRowversionViolation() =>
                    new StringResourceItem("Data was not saved: it was changed by another user. Please reload and try again.", StringResourceType.Error);

                /// <summary>
                /// Error kind, for a record that another user holds for editing.
                /// </summary>
                public static StringResourceItem RecordLocked() =>
                    new StringResourceItem("The record is being edited by another user.", StringResourceType.Error);
            }
        }

        public static class ValidMsg
        {
            public static class UC115
            {
                /// <summary>
                /// Warning kind, with the default VBECS caption.
                /// </summary>
                public static StringResourceItem ReviewCommentRequired() => new StringResourceItem("A review comment is required to reject a test.", StringResourceType.Warning);
            }
        }

        public static class ConfMsg
        {
            public static class UC115
            {
                /// <summary>
                /// Both items use the Confirmation kind, and the text covers one or several
                /// selected tests.
                /// </summary>
                public static StringResourceItem RejectTest() => new StringResourceItem("Reject the selected test(s)?", StringResourceType.Confirmation);
                public static StringResourceItem AcceptTest() => new StringResourceItem("Accept the selected test(s)?", StringResourceType.Confirmation);
            }

            public static class UC056
            {
                /// <summary>
                /// Confirmation kind, like the other items in ConfMsg.
                /// </summary>
                public static StringResourceItem SaveAboRh() => new StringResourceItem("Save the ABO/Rh results of the selected test(s)?", StringResourceType.Confirmation);
            }

            public static class UC040
            {
                public static StringResourceItem PrintBTRFandCautionTag() => new StringResourceItem("Print the BTRF and caution tag(s)?", StringResourceType.Confirmation);
            }
        }

        public static class InfoMsg
        {
            public static class UC015
            {
                /// <summary>
                /// Uses the default Information kind and caption.
                /// </summary>
                public static StringResourceItem BR1502_NoWorkloadDefined() => new StringResourceItem("No workload is defined for this process.");
            }

            public static class UC115
            {
                /// <summary>
                /// Warning kind even though it sits among the information messages; unit 123 gives
                /// "Unit 123 is expired."
                /// </summary>
                public static StringResourceItem UnitExpired(string bloodUnitId) => new StringResourceItem(string.Format("Unit {0} is expired.", bloodUnitId), StringResourceType.Warning);
            }
        }

        public static class OverrideMsg
        {
            public static class UC115
            {
                /// <summary>
                /// PendingSpecimenAboRhModel.validate builds this item. With result A Pos and
                /// historic O Pos it reads "The ABO/Rh result A Pos does not match the patient's
                /// historic ABO/Rh O Pos. Enter an override comment." A null argument leaves an
                /// empty gap in the text.
                /// </summary>
                public static StringResourceItem PatientAboRhDiscrepancy(string result, string historic) =>
                    new StringResourceItem(string.Format("The ABO/Rh result {0} does not match the patient's historic ABO/Rh {1}. Enter an override comment.", result, historic), StringResourceType.Warning, "Patient ABO/Rh discrepancy");

                /// <summary>
                /// Same form for a unit: it compares the result with the unit's labeled ABO/Rh and
                /// uses its own caption.
                /// </summary>
                public static StringResourceItem UnitAboRhDiscrepancy(string result, string unitAboRh) =>
                    new StringResourceItem(string.Format("The ABO/Rh result {0} does not match the unit's labeled ABO/Rh {1}. Enter an override comment.", result, unitAboRh), StringResourceType.Warning, "Unit ABO/Rh discrepancy");
            }
        }
    }
}
