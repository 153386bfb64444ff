/*
 * Drives the legacy business layer's pending-test screens on seeded specimens and blood units:
 * listing pending orders per patient specimen, validating tests against patient history and the
 * chosen unit, and accepting or rejecting them. Tests and UnitTest read rows through
 * PendingSpecimenTest and PendingBloodUnitTest, defaulting to AwaitingTesting, with unit tests
 * read for division 500. Tests that accept or reject rows undo this in finally through Restore and
 * the raw Sql helper, which reset status, comment and the rows written alongside. That way the
 * tests that only read still see the seed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using renrelio.vbecs.DAL.HL7AL;
using Xunit;

namespace VBECS.Tests.Legacy
{
    /// <summary>
    /// The business layer of the automated-testing review on the seed rows of 20_uc115.sql.
    /// One class, so the tests that review (and then restore) rows never run beside the readers.
    /// </summary>
    public class PendingTestTests
    {
        /// <summary>
        /// Specimen1 is the DOE patient's specimen SP100001 as asserted below; Specimen3 holds the
        /// rows that the accept and reject tests change and then restore.
        /// </summary>
        private static readonly Guid Specimen1 = Guid.Parse("b1000000-0000-0000-0000-000000000001");
        private static readonly Guid Specimen2 = Guid.Parse("b1000000-0000-0000-0000-000000000002");
        private static readonly Guid Specimen3 = Guid.Parse("b1000000-0000-0000-0000-000000000003");

        public PendingTestTests()
        {
            // Called for each test, since xUnit builds a new instance of the class per test.
            Db.Configure();
        }

        /// <summary>
        /// Lists one specimen's pending tests in the given status; callers pick a model by type
        /// with OfType, and Single after it requires exactly one test of that type on the specimen.
        /// </summary>
        private static IList<IPendingSpecimenTestModel> Tests(Guid specimen, PendingTestStatus status = PendingTestStatus.AwaitingTesting)
        {
            return PendingSpecimenTest.GetPendingSpecimenTests(specimen, status);
        }

        /// <summary>
        /// Reads division 500's pending unit tests and picks the one for unitId; SingleOrDefault
        /// returns null when none is in that status, which the NotNull asserts use to show a row is
        /// still there, and throws if two match.
        /// </summary>
        private static IPendingBloodUnitTestModel UnitTest(string unitId, PendingTestStatus status = PendingTestStatus.AwaitingTesting)
        {
            return PendingBloodUnitTest.GetPendingBloodUnitTests("500", status).SingleOrDefault(x => x.BloodUnitId == unitId);
        }

        private static void Sql(string sql, Guid g)
        {
            using var connection = new MySqlConnection(StoredProcedure.ConnectionString);
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            command.Parameters.AddWithValue("@g", g);
            command.ExecuteNonQuery();
        }

        /// <summary>Puts reviewed rows back to awaiting review.</summary>
        private static void Restore(params PendingTestModel[] tests)
        {
            // Status 1 with a null comment puts each row back to awaiting, and deleting its
            // WorkloadEvent and TestException rows removes what is tied to the test, so a later
            // run sees the seed again.
            foreach (var test in tests)
                Sql("UPDATE PendingTest SET PendingTestStatusId = 1, ReviewComment = NULL WHERE PendingTestGuid = @g;" +
                    "DELETE FROM WorkloadEvent WHERE PendingTestGuid = @g; DELETE FROM TestException WHERE PendingTestGuid = @g;", test.PendingTestGuid);
        }

        [Fact]
        public void PendingOrders_ListedPerPatientSpecimen()
        {
            // Only division 500 has seeded pending orders; the same call for 589 returns an empty
            // list below.
            var list = PendingSpecimenTest.GetPatientsWithPendingSpecimenTests("500", PendingTestStatus.AwaitingTesting).ToList();

            var doe = list.Single(x => x.SpecimenUid == "SP100001");
            Assert.Equal(("DOE", "123-45-6789", Specimen1), (doe.Patient.LastName, doe.Patient.DisplayPatientID, doe.PatientSpecimenGuid));
            Assert.Equal("SMITH", list.Single(x => x.SpecimenUid == "SP100002").Patient.LastName);
            Assert.Empty(PendingSpecimenTest.GetPatientsWithPendingSpecimenTests("589", PendingTestStatus.AwaitingTesting));
            // The location is read through the patient guid of the listed row, so it checks the
            // patient join as well as the name.
            Assert.Equal("3 WEST", PatientLocation.GetName(PatientLocation.GetCurrentPatientLocation(doe.Patient.PatientGuid)));
        }

        [Fact]
        public void SpecimenTests_ValidatedAgainstPatientHistoryAndUnit()
        {
            // Specimen1 is the clean case: ABO/Rh valid, ABS with SC1 set and SC3 empty, and the
            // crossmatch NotValidated with interp C.
            var tests1 = Tests(Specimen1);
            Assert.Equal(TestValidationStatus.ValidTest, tests1.OfType<PendingSpecimenAboRhModel>().Single().TestValidation.TestValidationStatus);
            var abs = tests1.OfType<PendingSpecimenAbsModel>().Single();
            Assert.True(abs.SC1 != null && abs.SC3 == null);
            var xm1 = tests1.OfType<PendingSpecimenXMatchModel>().Single();
            Assert.Equal((TestValidationStatus.NotValidated, "C"), (xm1.TestValidation.TestValidationStatus, xm1.XMInterp.TestResultId));

            // Specimen2 is the failing case: its ABO/Rh disagrees with the patient's history,
            // giving one exception prompt, and its crossmatch unit W000000000002 is expired,
            // giving one warning.
            var tests2 = Tests(Specimen2);
            var aboRh = tests2.OfType<PendingSpecimenAboRhModel>().Single().TestValidation;
            Assert.Equal(TestValidationStatus.Exception, aboRh.TestValidationStatus);
            Assert.Equal("Patient ABO/Rh discrepancy", aboRh.ExceptionForDisplayList.Single().PromptCaption);
            var xm2 = tests2.OfType<PendingSpecimenXMatchModel>().Single();
            Assert.Equal(TestValidationStatus.Warning, xm2.TestValidation.TestValidationStatus);
            Assert.Equal("Unit W000000000002 is expired.", xm2.TestValidation.UserWarningPromptList.Single().ResString);
        }

        [Fact]
        public void BloodUnitTests_ValidatedAgainstTheChosenUnit()
        {
            // W000000000002 carries one warning and one exception at once; the status is
            // Exception, so the exception outranks the warning.
            Assert.Equal(TestValidationStatus.ValidTest, UnitTest("W000000000001").TestValidation.TestValidationStatus);
            var expiredMismatch = UnitTest("W000000000002").TestValidation;
            Assert.Equal((TestValidationStatus.Exception, 1, 1), (expiredMismatch.TestValidationStatus, expiredMismatch.UserWarningPromptList.Count, expiredMismatch.ExceptionForDisplayList.Count));

            // W000000000003 stays NotValidated until Validate is handed a unit, which then yields
            // a new status for that unit.
            var noUnit = UnitTest("W000000000003");
            Assert.Equal(TestValidationStatus.NotValidated, noUnit.TestValidation.TestValidationStatus);
            // One unit id can return several products, here E0001 and E0002 in that order, so
            // products[0] below is E0001.
            var products = BloodUnitModel.GetBloodUnits("500", "W000000000001");
            Assert.Equal(new[] { "E0001", "E0002" }, products.Select(x => x.ProductCode));
            Assert.Equal(TestValidationStatus.Exception, noUnit.Validate(products[0]).TestValidationStatus);  // B Pos tested, O Pos labeled
            // W000000000004's first product matches what was tested, so the same test validates
            // clean against it.
            Assert.Equal(TestValidationStatus.ValidTest, noUnit.Validate(BloodUnitModel.GetBloodUnits("500", "W000000000004")[0]).TestValidationStatus);
        }

        [Fact]
        public void AcceptSpecimenTests_SavedWithWorkloadCheck()
        {
            var tests = Tests(Specimen3);
            var aboRh = tests.OfType<PendingSpecimenAboRhModel>().Single();
            var antigen = tests.OfType<PendingSpecimenAntigenTypingModel>().Single();
            try
            {
                aboRh.ReviewComment = "reviewed";
                // workloadDefined is set by each AcceptTests call: true after the ABO/Rh test and
                // false after the antigen typing, so the second call overwrites the first.
                bool workloadDefined = false;
                PendingSpecimenTest.AcceptTests("500", new[] { aboRh }, ref workloadDefined);
                Assert.True(workloadDefined);
                PendingSpecimenTest.AcceptTests("500", new[] { antigen }, ref workloadDefined);
                Assert.False(workloadDefined);

                // The accepted ABO/Rh keeps its ReviewComment, and accepting moves both rows out
                // of the awaiting list, leaving two there.
                Assert.Equal("reviewed", Tests(Specimen3, PendingTestStatus.Accepted).OfType<PendingSpecimenAboRhModel>().Single().ReviewComment);
                Assert.Equal(2, Tests(Specimen3).Count);
            }
            finally
            {
                Restore(aboRh, antigen);
            }
        }

        [Fact]
        public void AcceptXMatch_SavesUnitAssignmentAndInterp()
        {
            var xm = Tests(Specimen3).OfType<PendingSpecimenXMatchModel>().Single();
            var unit = BloodUnitModel.GetBloodUnits("500", xm.BloodUnitId).Single();
            // The patient whose OrderedUnit for the chosen unit is read back after the accept.
            var patient = Guid.Parse("a1000000-0000-0000-0000-000000000003");
            try
            {
                // Unit, interp G and a new OrderedUnitModel are all set before the accept, and the
                // asserts below check each one was saved.
                xm.BloodUnitModel = unit;
                xm.XMInterp.TestResultId = "G";
                xm.OrderedUnitModel = new OrderedUnitModel(Guid.NewGuid(), DateTime.Today, null);
                bool workloadDefined = false;
                PendingSpecimenTest.AcceptTests("500", new[] { xm }, ref workloadDefined);

                var saved = Tests(Specimen3, PendingTestStatus.Accepted).OfType<PendingSpecimenXMatchModel>().Single();
                Assert.Equal((unit, "G"), (saved.BloodUnitModel, saved.XMInterp.TestResultId));
                var savedUnit = new OrderedUnit(unit.BloodUnitGuid, patient);
                // The OrderedUnit read by unit and patient carries the guid made in the test, and
                // it has a row version.
                Assert.True(savedUnit.OrderedUnitGuid == xm.OrderedUnitModel.OrderedUnitGuid && savedUnit.RowVersion != null);
            }
            finally
            {
                Restore(xm);
                // Restore leaves the unit assignment and interp alone, so they are reset here to a
                // null unit and interp C, and the OrderedUnit row is deleted by unit.
                Sql("UPDATE PendingTest SET BloodUnitGuid = NULL WHERE PendingTestGuid = @g;" +
                    "UPDATE PendingTestResult SET TestResultId = 'C' WHERE PendingTestGuid = @g", xm.PendingTestGuid);
                Sql("DELETE FROM OrderedUnit WHERE BloodUnitGuid = @g", unit.BloodUnitGuid);
            }
        }

        [Fact]
        public void RejectSpecimenTest_SavedWithComment()
        {
            var dat = Tests(Specimen3).OfType<PendingSpecimenDatModel>().Single();
            try
            {
                dat.ReviewComment = "clotted";
                // RejectTests takes no division and no workload flag, unlike AcceptTests.
                PendingSpecimenTest.RejectTests(new[] { dat });

                // Single holds because the DAT test is the only one rejected on Specimen3.
                Assert.Equal("clotted", Tests(Specimen3, PendingTestStatus.Rejected).Single().ReviewComment);
                Assert.DoesNotContain(Tests(Specimen3), x => x is PendingSpecimenDatModel);
            }
            finally
            {
                Restore(dat);
            }
        }

        [Fact]
        public void AcceptBloodUnitTests_StaleRowVersionSavesNothing()
        {
            var unit4 = UnitTest("W000000000004");
            var unit5 = UnitTest("W000000000005");
            // A second read of the same row as unit5, taken before unit5 is accepted, so its row
            // version is out of date once that accept commits.
            var unit5Stale = UnitTest("W000000000005");
            var unit2 = UnitTest("W000000000002");
            try
            {
                unit5.ReviewComment = "confirmed";
                unit2.TestValidation.ExceptionForDisplayList[0].OverrideMessage = "relabeled";
                // Starts true so the assert can show this accept sets it to false rather than
                // leaving it as it was.
                bool workloadDefined = true;
                // unit2 still has Exception status; its exception now has an override message, and
                // it is saved as accepted.
                PendingBloodUnitTest.AcceptTests("500", new[] { unit5, unit2 }, ref workloadDefined);
                Assert.False(workloadDefined);
                Assert.Equal("confirmed", UnitTest("W000000000005", PendingTestStatus.Accepted).ReviewComment);
                Assert.NotNull(UnitTest("W000000000002", PendingTestStatus.Accepted));

                // The batch pairs an up-to-date unit4 with the stale unit5; the
                // RowVersionException comes with nothing saved, so unit4 is still awaiting
                // afterwards.
                Assert.Throws<RowVersionException>(() => PendingBloodUnitTest.AcceptTests("500", new[] { unit4, unit5Stale }, ref workloadDefined));
                Assert.NotNull(UnitTest("W000000000004"));
            }
            finally
            {
                // Cast from the interface type to PendingTestModel, the element type Restore
                // takes.
                Restore((PendingTestModel)unit4, (PendingTestModel)unit5, (PendingTestModel)unit2);
            }
        }
    }
}
