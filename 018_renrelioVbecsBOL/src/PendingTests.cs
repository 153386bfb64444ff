/*
 * Reads pending specimen tests and blood unit tests through stored procedures and saves the
 * reviews of them. The two public classes fetch rows, let PendingTestModel.load build and validate
 * the models, and pass accepted or rejected tests to PendingTestStore. PendingTestStore turns each
 * test into one or more procedure calls and runs a whole batch through
 * StoredProcedure.GetDataTables in one transaction, so a failure in any call rolls back the batch.
 * A row-version error from the database reaches callers as RowVersionException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using renrelio.vbecs.Common;

namespace renrelio.vbecs.BOL
{
    public static class PendingSpecimenTest
    {
        public static IEnumerable<PatientWithPendingSpecimenTestModel> GetPatientsWithPendingSpecimenTests(string divisionCode, PendingTestStatus status)
        {
            var table = StoredProcedure.GetDataTable("dbo.spGetPatientsWithPendingSpecimenTests",
                new[] { new SqlParameter("@division", divisionCode), new SqlParameter("@status", (int)status) });
            // One entry per row. The Patient is built from the same row, so no further query runs
            // per patient, and ToList reads every row at once.
            return table.Rows.Cast<DataRow>().Select(row => new PatientWithPendingSpecimenTestModel
            {
                Patient = new Patient(row),
                SpecimenUid = StDbNullConvert.ToString(row["SpecimenUid"]),
                PatientSpecimenGuid = StDbNullConvert.ToGuid(row["PatientSpecimenGuid"])
            }).ToList();
        }

        /// <summary>
        /// The specimen's tests in the status, each validated.
        /// </summary>
        public static IList<IPendingSpecimenTestModel> GetPendingSpecimenTests(Guid patientSpecimenGuid, PendingTestStatus status)
        {
            var table = StoredProcedure.GetDataTable("dbo.spGetPendingSpecimenTests",
                new[] { new SqlParameter("@specimen", patientSpecimenGuid), new SqlParameter("@status", (int)status) });
            // load groups the rows by test, and create picks the model type from the first row of
            // each test; the Cast succeeds because every type that create returns implements the
            // interface.
            return PendingTestModel.load(table, create).Cast<IPendingSpecimenTestModel>().ToList();
        }

        public static void RejectTests(IEnumerable<IPendingSpecimenTestModel> pendingTests)
        {
            PendingTestStore.Reject(pendingTests);
        }

        public static void AcceptTests(string divisionCode, IEnumerable<IPendingSpecimenTestModel> pendingTests, ref bool workloadDefined)
        {
            // The ref argument is overwritten with Accept's result, which is true only when every
            // accepted test has workload defined.
            workloadDefined = PendingTestStore.Accept(divisionCode, pendingTests);
        }

        private static PendingSpecimenTestModel create(DataRow row)
        {
            PendingSpecimenTestModel model;
            // A cast, so TestType must be a non-null string.
            switch ((string)row["TestType"])
            {
                case "ABORH": model = new PendingSpecimenAboRhModel { PatientAboRh = row["PatientAboRh"] as string }; break;
                case "ABS": model = new PendingSpecimenAbsModel(); break;
                case "DAT": model = new PendingSpecimenDatModel(); break;
                case "AT": model = new PendingSpecimenAntigenTypingModel(); break;
                // Any TestType other than the four above, including an unknown code, becomes a
                // crossmatch.
                default:
                    model = new PendingSpecimenXMatchModel
                    {
                        OrderedComponentGuid = row["OrderedComponentGuid"] == DBNull.Value ? (Guid?)null : StDbNullConvert.ToGuid(row["OrderedComponentGuid"]),
                        BloodUnitId = StDbNullConvert.ToString(row["BloodUnitId"]),
                        BloodUnitModel = BloodUnitModel.from_row(row)
                    };
                    break;
            }
            model.SpecimenUid = StDbNullConvert.ToString(row["SpecimenUid"]);
            model.PatientGuid = StDbNullConvert.ToGuid(row["PatientGuid"]);
            // Columns shared by every test type are set after the switch, whatever model it chose.
            model.OrderedTest = new OrderedTest
            {
                OrderedTestGuid = StDbNullConvert.ToGuid(row["OrderedTestGuid"]),
                OrderableTest = StDbNullConvert.ToString(row["OrderableTest"])
            };
            return model;
        }
    }

    public static class PendingBloodUnitTest
    {
        public static IList<IPendingBloodUnitTestModel> GetPendingBloodUnitTests(string divisionCode, PendingTestStatus status)
        {
            var table = StoredProcedure.GetDataTable("dbo.spGetPendingBloodUnitTests",
                new[] { new SqlParameter("@division", divisionCode), new SqlParameter("@status", (int)status) });
            // Every pending blood unit test is loaded as a unit ABO/Rh model.
            return PendingTestModel.load(table, row => new PendingBloodUnitAboRhModel
            {
                BloodUnitId = StDbNullConvert.ToString(row["BloodUnitId"]),
                BloodUnitModel = BloodUnitModel.from_row(row)
            }).Cast<IPendingBloodUnitTestModel>().ToList();
        }

        public static void RejectTests(IEnumerable<IPendingBloodUnitTestModel> pendingTests)
        {
            PendingTestStore.Reject(pendingTests);
        }

        public static void AcceptTests(string divisionCode, IEnumerable<IPendingBloodUnitTestModel> pendingTests, ref bool workloadDefined)
        {
            workloadDefined = PendingTestStore.Accept(divisionCode, pendingTests);
        }
    }

    /// <summary>
    /// Saves reviews of pending tests, all of a batch in one transaction.
    /// </summary>
    internal static class PendingTestStore
    {
        /// <summary>
        /// Saves each test accepted with its comment, unit, interpretation, overridden exceptions
        /// and (crossmatch) unit assignment; returns whether every test has workload defined.
        /// </summary>
        internal static bool Accept(string divisionCode, IEnumerable<IPendingTestModel> pendingTests)
        {
            var calls = new List<KeyValuePair<string, SqlParameter[]>>();
            var accepts = new List<int>();
            // The foreach casts each item, so a model not derived from PendingTestModel throws
            // InvalidCastException.
            foreach (PendingTestModel test in pendingTests)
            {
                var xMatch = test as PendingSpecimenXMatchModel;
                // A crossmatch saves its unit assignment ahead of its accept call, and only when
                // both an ordered unit and a unit are set.
                if (xMatch?.OrderedUnitModel != null && xMatch.BloodUnitModel != null)
                    calls.Add(call("dbo.spSaveOrderedUnit", p("@orderedUnit", xMatch.OrderedUnitModel.OrderedUnitGuid), p("@unit", xMatch.BloodUnitModel.BloodUnitGuid),
                        p("@patient", xMatch.PatientGuid), p("@component", xMatch.OrderedComponentGuid), p("@selected", xMatch.OrderedUnitModel.SelectedDate),
                        p("@resultCode", xMatch.XMInterp?.TestResultId), p("@rowVer", xMatch.OrderedUnitModel.RowVersion)));
                // Records where the accept call lands in calls. For a crossmatch with an
                // assignment and one exception, followed by a plain test, the two accept calls sit
                // at indexes 1 and 3.
                accepts.Add(calls.Count);
                calls.Add(call("dbo.spAcceptPendingTest", p("@test", test.PendingTestGuid), p("@comment", test.ReviewComment),
                    p("@unit", test.AssignedUnit?.BloodUnitGuid), p("@interpId", test.Interp?.TestResultId), p("@interpText", test.Interp?.TestResultText),
                    p("@division", divisionCode), p("@rowVer", test.RowVersion)));
                // Each exception in the validation result is saved as an override; a test with no
                // TestValidation saves none.
                foreach (var exception in test.TestValidation?.ExceptionForDisplayList ?? new ExceptionForDisplayModel[0])
                    calls.Add(call("dbo.spInsertTestException", p("@test", test.PendingTestGuid), p("@exceptionType", exception.PromptCaption),
                        p("@comment", exception.OverrideMessage), p("@division", divisionCode)));
            }
            var tables = run(calls);
            // Reads WorkloadDefined from the first row of each accept call's table; with no tests,
            // All gives true.
            return accepts.All(i => Convert.ToBoolean(tables[i].Rows[0]["WorkloadDefined"]));
        }

        internal static void Reject(IEnumerable<IPendingTestModel> pendingTests)
        {
            // One reject call per test, all run in one transaction.
            run(pendingTests.Cast<PendingTestModel>().Select(test => call("dbo.spRejectPendingTest",
                p("@test", test.PendingTestGuid), p("@comment", test.ReviewComment), p("@rowVer", test.RowVersion))).ToList());
        }

        private static DataTable[] run(List<KeyValuePair<string, SqlParameter[]>> calls)
        {
            // Only database errors whose message mentions RowVersion become RowVersionException;
            // all other errors pass through unchanged.
            try
            {
                return StoredProcedure.GetDataTables(calls);
            }
            catch (DbException ex) when (ex.Message.Contains("RowVersion"))
            {
                throw new RowVersionException(ex.Message, ex);
            }
        }

        private static KeyValuePair<string, SqlParameter[]> call(string name, params SqlParameter[] parameters)
        {
            return new KeyValuePair<string, SqlParameter[]>(name, parameters);
        }

        private static SqlParameter p(string name, object value)
        {
            // Null becomes DBNull.Value, so an absent value such as a missing comment or unit is
            // sent as SQL NULL.
            return new SqlParameter(name, value ?? DBNull.Value);
        }
    }
}
