/*
 * Models of instrument results awaiting review. PendingTestModel.load builds each test from
 * database rows: it groups rows by PendingTestGuid, gathers their named results and then validates
 * every model. Subclasses add the columns of their test type and may override validate. The
 * crossmatch and unit ABO/Rh models also expose their chosen blood unit through AssignedUnit and
 * offer a public Validate that can be rerun against another unit. The interfaces are what callers
 * see; the internal members serve the loading and saving code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using renrelio.vbecs.Common;

namespace renrelio.vbecs.BOL
{
    public enum PendingTestStatus
    {
        AwaitingTesting = 1,
        Accepted = 2,
        Rejected = 3
    }

    public interface IPendingTestModel
    {
        string ReviewComment { get; set; }
        TestValidationModel TestValidation { get; set; }
    }

    public interface IPendingSpecimenTestModel : IPendingTestModel
    {
        DateTime TestedDateTime { get; }
        OrderedTest OrderedTest { get; }
        string SpecimenUid { get; }
    }

    public interface IPendingBloodUnitTestModel : IPendingTestModel
    {
        string BloodUnitId { get; }
        BloodUnitModel BloodUnitModel { get; set; }
        TestValidationModel Validate(BloodUnitModel unit);
    }

    public class PendingTestResultModel
    {
        public string TestResultId { get; set; }
        public string TestResultText { get; set; }
    }

    /// <summary>
    /// A result reported by an instrument and awaiting review, with its results by name
    /// (Interp for the interpretation).
    /// </summary>
    public abstract class PendingTestModel : IPendingTestModel
    {
        /// <summary>
        /// Keyed by result name; a later row with the same name replaces the earlier result.
        /// </summary>
        internal readonly Dictionary<string, PendingTestResultModel> Results = new Dictionary<string, PendingTestResultModel>();

        public Guid PendingTestGuid { get; internal set; }
        public DateTime TestedDateTime { get; internal set; }
        public string ReviewComment { get; set; }
        public TestValidationModel TestValidation { get; set; }
        internal byte[] RowVersion { get; set; }

        /// <summary>
        /// Null when no row named Interp was loaded.
        /// </summary>
        public PendingTestResultModel Interp => result("Interp");

        internal virtual BloodUnitModel AssignedUnit => null;

        /// <summary>
        /// Types without an override are always valid.
        /// </summary>
        internal virtual TestValidationModel validate() => TestValidationModel.Valid();

        protected PendingTestResultModel result(string name)
        {
            // TryGetValue leaves value null for an unknown name, so a missing result reads as null
            // rather than throwing.
            Results.TryGetValue(name, out var value);
            return value;
        }

        /// <summary>
        /// Builds one model per test from rows holding one result each, then validates them.
        /// </summary>
        internal static List<T> load<T>(DataTable table, Func<DataRow, T> create) where T : PendingTestModel
        {
            // The dictionary finds a test's model from any of its rows, even when the rows of one
            // test are not adjacent; the list keeps the order in which tests first appear.
            var models = new Dictionary<Guid, T>();
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                var guid = StDbNullConvert.ToGuid(row["PendingTestGuid"]);
                // Only the first row of each test creates the model, so the type-specific columns
                // that create reads come from that row.
                if (!models.TryGetValue(guid, out var model))
                {
                    model = create(row);
                    model.PendingTestGuid = guid;
                    // A direct cast, so a DBNull TestedDateTime throws InvalidCastException.
                    model.TestedDateTime = (DateTime)row["TestedDateTime"];
                    model.ReviewComment = row["ReviewComment"] as string;
                    model.RowVersion = StDbNullConvert.ToRowversion(row["RowVersion"]);
                    models.Add(guid, model);
                    list.Add(model);
                }
                // A row without a ResultName adds no result. For rows (G1, Interp), (G1, SC1),
                // (G2, no name), the list holds G1 with two results and G2 with none.
                if (row["ResultName"] != DBNull.Value)
                    model.Results[(string)row["ResultName"]] = new PendingTestResultModel
                    {
                        TestResultId = StDbNullConvert.ToString(row["TestResultId"]),
                        TestResultText = StDbNullConvert.ToString(row["TestResultText"])
                    };
            }
            // Validation waits until all rows are read, because validate reads results such as
            // Interp.
            list.ForEach(m => m.TestValidation = m.validate());
            return list;
        }
    }

    public abstract class PendingSpecimenTestModel : PendingTestModel, IPendingSpecimenTestModel
    {
        public OrderedTest OrderedTest { get; internal set; }
        public string SpecimenUid { get; internal set; }
        internal Guid PatientGuid { get; set; }
    }

    /// <summary>
    /// Patient ABO/Rh typing: an exception when it differs from the patient's historic ABO/Rh.
    /// </summary>
    public class PendingSpecimenAboRhModel : PendingSpecimenTestModel
    {
        internal string PatientAboRh { get; set; }

        internal override TestValidationModel validate()
        {
            // With no Interp row, tested is null and therefore differs from any recorded ABO/Rh.
            var tested = Interp?.TestResultText;
            // When the patient has no historic ABO/Rh there is nothing to compare against, so the
            // test is valid.
            if (PatientAboRh == null || tested == PatientAboRh)
                return TestValidationModel.Valid();
            // For tested A Pos and historic O Pos, this carries one override prompt that names
            // both values.
            return new TestValidationModel(true, new StringResourceItem[0],
                new[] { TestValidationModel.exception(StrRes.OverrideMsg.UC115.PatientAboRhDiscrepancy(tested, PatientAboRh)) });
        }
    }

    /// <summary>
    /// Antibody screen; a screening cell not tested has no result.
    /// </summary>
    public class PendingSpecimenAbsModel : PendingSpecimenTestModel
    {
        /// <summary>
        /// Each cell looks up a result of its own name, so an untested cell gives null.
        /// </summary>
        public PendingTestResultModel SC1 => result("SC1");
        public PendingTestResultModel SC2 => result("SC2");
        public PendingTestResultModel SC3 => result("SC3");
        public PendingTestResultModel SC4 => result("SC4");
        public PendingTestResultModel SC5 => result("SC5");
    }

    public class PendingSpecimenDatModel : PendingSpecimenTestModel
    {
    }

    public class PendingSpecimenAntigenTypingModel : PendingSpecimenTestModel
    {
    }

    /// <summary>
    /// Crossmatch of the specimen with a unit; it is validated against the unit chosen for it.
    /// </summary>
    public class PendingSpecimenXMatchModel : PendingSpecimenTestModel
    {
        /// <summary>The interpretations a user may choose for a crossmatch.</summary>
        public static readonly IList<PendingTestResultModel> XMatchInterpList = new[]
        {
            new PendingTestResultModel { TestResultId = "C", TestResultText = "Compatible, Safe to Transfuse" },
            new PendingTestResultModel { TestResultId = "G", TestResultText = "Incompatible, Give with Medical Director Approval" },
            new PendingTestResultModel { TestResultId = "CD", TestResultText = "Compatible, Don't Transfuse" },
            new PendingTestResultModel { TestResultId = "I", TestResultText = "Incompatible, Unsafe to Transfuse" }
        };

        /// <summary>
        /// Null when the row's OrderedComponentGuid was DBNull.
        /// </summary>
        public Guid? OrderedComponentGuid { get; internal set; }
        /// <summary>
        /// Another name for Interp, not a separate result.
        /// </summary>
        public PendingTestResultModel XMInterp => Interp;
        public string BloodUnitId { get; internal set; }
        public BloodUnitModel BloodUnitModel { get; set; }
        public OrderedUnitModel OrderedUnitModel { get; set; }

        internal override BloodUnitModel AssignedUnit => BloodUnitModel;

        /// <summary>
        /// Passes null in place of a tested ABO/Rh, unlike the unit ABO/Rh model, which passes its
        /// Interp text.
        /// </summary>
        public TestValidationModel Validate(BloodUnitModel unit) => TestValidationModel.ForUnit(unit, null);

        /// <summary>
        /// Validation at load time uses the unit read from the row; callers can call Validate again
        /// with another unit.
        /// </summary>
        internal override TestValidationModel validate() => Validate(BloodUnitModel);
    }

    /// <summary>
    /// ABO/Rh confirmation of a unit; validated against the unit with that id chosen for it.
    /// </summary>
    public class PendingBloodUnitAboRhModel : PendingTestModel, IPendingBloodUnitTestModel
    {
        public string BloodUnitId { get; internal set; }
        public BloodUnitModel BloodUnitModel { get; set; }

        internal override BloodUnitModel AssignedUnit => BloodUnitModel;

        /// <summary>
        /// Passes the chosen unit along with the Interp text, or null when there is no Interp.
        /// </summary>
        public TestValidationModel Validate(BloodUnitModel unit) => TestValidationModel.ForUnit(unit, Interp?.TestResultText);

        internal override TestValidationModel validate() => Validate(BloodUnitModel);
    }
}
