using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using WPF.PresentationLayer.UC115.ViewModels;
using Xunit;

namespace VBECS.Tests.Review
{
    /// <summary>
    /// The review screens (002) on rows of their own. The tabs and the patient selection derive
    /// from the WinForms-bound ViewModelBase, which does not load here: their rows (item view
    /// models) run, and the business calls the tabs make are made as the tabs make them.
    /// </summary>
    public class ReviewTests : IDisposable
    {
        private static readonly Guid PatientGuid = Guid.Parse("a9000000-0000-0000-0000-000000000001");
        private static readonly Guid Specimen = Guid.Parse("b9000000-0000-0000-0000-000000000001");

        private const string Cleanup =
            "DELETE FROM WorkloadEvent WHERE PendingTestGuid LIKE 'd9%'; DELETE FROM TestException WHERE PendingTestGuid LIKE 'd9%';" +
            "DELETE FROM PendingTestResult WHERE PendingTestGuid LIKE 'd9%'; DELETE FROM PendingTest WHERE PendingTestGuid LIKE 'd9%';" +
            "DELETE FROM OrderedUnit WHERE PatientGuid LIKE 'a9%'; DELETE FROM BloodUnit WHERE BloodUnitGuid LIKE 'e9%';" +
            "DELETE FROM OrderedTest WHERE OrderedTestGuid LIKE 'c9%'; DELETE FROM PatientSpecimen WHERE PatientSpecimenGuid LIKE 'b9%';" +
            "DELETE FROM Patient WHERE PatientGuid LIKE 'a9%';";

        public ReviewTests()
        {
            Db.Configure();
            LogonUser.LogonUserDivisionCode = "500";
            Sql(Cleanup +
                "SET @rv = UNHEX(REPLACE(UUID(),'-',''));" +
                "INSERT INTO Patient VALUES ('a9000000-0000-0000-0000-000000000001', 'REVIEWTEST', 'ANN', '999-99-0001', '1980-05-05', 'F', 'O Pos');" +
                "INSERT INTO PatientSpecimen VALUES ('b9000000-0000-0000-0000-000000000001', 'a9000000-0000-0000-0000-000000000001', 'SP900001', '500');" +
                "INSERT INTO OrderedTest VALUES ('c9000000-0000-0000-0000-000000000001', 'b9000000-0000-0000-0000-000000000001', 'TAS');" +
                "INSERT INTO BloodUnit VALUES ('e9000000-0000-0000-0000-000000000001', 'f9000000-0000-0000-0000-000000000001', 'W000000000091', 'E0001', 'O Pos', '2099-12-31', '500')," +
                " ('e9000000-0000-0000-0000-000000000002', 'f9000000-0000-0000-0000-000000000002', 'W000000000092', 'E0001', 'A Pos', '2099-12-31', '500');" +
                "INSERT INTO PendingTest VALUES" +
                " ('d9000000-0000-0000-0000-000000000001', 'ABORH', '500', 'b9000000-0000-0000-0000-000000000001', 'c9000000-0000-0000-0000-000000000001', NULL, NULL, NULL, '2024-02-01 09:00:00', 1, NULL, @rv)," +
                " ('d9000000-0000-0000-0000-000000000002', 'XM', '500', 'b9000000-0000-0000-0000-000000000001', 'c9000000-0000-0000-0000-000000000001', 'c9100000-0000-0000-0000-000000000001', 'W000000000091', NULL, '2024-02-01 09:05:00', 1, NULL, @rv)," +
                " ('d9000000-0000-0000-0000-000000000003', 'BUABORH', '500', NULL, NULL, NULL, 'W000000000092', NULL, '2024-02-01 10:00:00', 1, NULL, @rv)," +
                " ('d9000000-0000-0000-0000-000000000004', 'BUABORH', '500', NULL, NULL, NULL, 'W000000000093', NULL, '2024-02-01 10:05:00', 1, NULL, @rv);" +
                "INSERT INTO PendingTestResult VALUES ('d9000000-0000-0000-0000-000000000001', 'Interp', 'O Pos', 'O Pos'), ('d9000000-0000-0000-0000-000000000002', 'Interp', 'G', 'Incompatible')," +
                " ('d9000000-0000-0000-0000-000000000003', 'Interp', 'B Pos', 'B Pos'), ('d9000000-0000-0000-0000-000000000004', 'Interp', 'O Pos', 'O Pos');");
        }

        public void Dispose()
        {
            Sql(Cleanup);
        }

        private static void Sql(string text)
        {
            using var connection = new MySqlConnection(StoredProcedure.ConnectionString + ";AllowUserVariables=true");
            connection.Open();
            new MySqlCommand(text, connection).ExecuteNonQuery();
        }

        /// <summary>The rows of the specimen tabs, built as SpecimenTabsViewModel builds them.</summary>
        private static List<SpecimenItemViewModel> SpecimenItems(PendingTestStatus status = PendingTestStatus.AwaitingTesting)
        {
            return PendingSpecimenTest.GetPendingSpecimenTests(Specimen, status)
                .Select(t => t is PendingSpecimenXMatchModel x ? new SpecimenXMatchItemViewModel(x) : new SpecimenItemViewModel(t)).ToList();
        }

        private static BloodUnitItemViewModel UnitItem(string unitId, PendingTestStatus status = PendingTestStatus.AwaitingTesting)
        {
            var test = PendingBloodUnitTest.GetPendingBloodUnitTests("500", status).SingleOrDefault(x => x.BloodUnitId == unitId);
            return test == null ? null : new BloodUnitItemViewModel(test);
        }

        [Fact]
        public void PatientList_ListsSpecimensAndParsesSearches()
        {
            var list = PendingSpecimenTest.GetPatientsWithPendingSpecimenTests(LogonUser.LogonUserDivisionCode, PendingTestStatus.AwaitingTesting)
                .OrderBy(x => x.SpecimenUid).Select(s => new PatientSelectionItemViewModel(s)).ToList();

            Assert.Equal((PatientGuid, "REVIEWTEST"), list.Where(x => x.PatientWithSpecimen.SpecimenUid == "SP900001").Select(x => (x.PatientGuid, x.PatientWithSpecimen.Patient.LastName)).Single());
            // The search box takes initial + last four, a (partial) patient ID or a name, upper-cased.
            Assert.Matches(RegularExpressions.PatientInitialAndLastFour(), "R0001");
            Assert.Matches(RegularExpressions.PatientId(), "999-99");
            Assert.DoesNotMatch(RegularExpressions.PatientId(), "R0001");
            Assert.Matches(RegularExpressions.PatientName(), "REVIEWTEST, A");
            Assert.DoesNotMatch(RegularExpressions.PatientName(), "R0001");
        }

        [Fact]
        public void SpecimenTab_AcceptCrossmatch_SavesChosenUnitAndInterpretation()
        {
            var xm = SpecimenItems().OfType<SpecimenXMatchItemViewModel>().Single();
            Assert.Equal((TestValidationStatus.NotValidated, "G", false), (xm.TestValidation.TestValidationStatus, xm.SelectedXMatchInterp.TestResultId, xm.IsDirty()));

            // The product code dialog's choice and the interpretation the user picks.
            xm.BloodUnitModel = BloodUnitModel.GetBloodUnits("500", xm.PendingSpecimenXMatchModel.BloodUnitId).Single().Clone();
            xm.SelectedXMatchInterp = xm.XMatchInterpList.Single(x => x.TestResultId == "C");
            Assert.Equal(TestValidationStatus.ValidTest, xm.TestValidation.TestValidationStatus);
            Assert.True(xm.IsDirty());

            // What SpecimenTabViewModel.OnAcceptCommand puts into the model before AcceptTests.
            var model = xm.PendingSpecimenXMatchModel;
            model.ReviewComment = xm.ReviewComment;
            model.TestValidation = xm.TestValidation.Clone();
            model.XMInterp.TestResultId = xm.SelectedXMatchInterp.TestResultId;
            model.XMInterp.TestResultText = xm.SelectedXMatchInterp.TestResultText;
            model.BloodUnitModel = xm.BloodUnitModel.Clone();
            var orderedUnit = new OrderedUnit(xm.BloodUnitModel.BloodUnitGuid, PatientGuid);
            model.OrderedUnitModel = new OrderedUnitModel(orderedUnit.OrderedUnitGuid, orderedUnit.SelectedDate, orderedUnit.RowVersion);
            bool workloadDefined = false;
            PendingSpecimenTest.AcceptTests(LogonUser.LogonUserDivisionCode, new List<IPendingSpecimenTestModel> { model }, ref workloadDefined);

            Assert.True(workloadDefined);
            Assert.IsNotType<SpecimenXMatchItemViewModel>(SpecimenItems().Single());
            var accepted = SpecimenItems(PendingTestStatus.Accepted).OfType<SpecimenXMatchItemViewModel>().Single();
            Assert.Equal(("C", "W000000000091"), (accepted.SelectedXMatchInterp.TestResultId, accepted.BloodUnitModel.BloodUnitId));
            Assert.NotNull(new OrderedUnit(accepted.BloodUnitModel.BloodUnitGuid, PatientGuid).RowVersion);
        }

        [Fact]
        public void SpecimenTab_Reject_SavesReviewComment()
        {
            var aboRh = SpecimenItems().Single(x => x.PendingTestModel is PendingSpecimenAboRhModel);
            aboRh.ReviewComment = "hemolyzed";
            Assert.True(aboRh.IsDirty());

            aboRh.PendingTestModel.ReviewComment = aboRh.ReviewComment;
            PendingSpecimenTest.RejectTests(new List<IPendingSpecimenTestModel> { aboRh.PendingSpecimenTestModel });

            Assert.Equal("hemolyzed", SpecimenItems(PendingTestStatus.Rejected).Single().ReviewComment);
            Assert.IsType<SpecimenXMatchItemViewModel>(SpecimenItems().Single());
        }

        [Fact]
        public void SelectableTest_OverridesAndChangesRuleTheSelection()
        {
            var item = UnitItem("W000000000092");
            Assert.True(item.IsSelectable && !item.IsSelected && item.PromptForBloodUnit && !item.IsDirty());
            Assert.True(item.AreAllExceptionOverridesProcessed());

            // The unit's label (A Pos) differs from the tested ABO/Rh (B Pos): an exception to override.
            item.BloodUnitModel = BloodUnitModel.GetBloodUnits("500", "W000000000092").Single();
            Assert.Equal(TestValidationStatus.Exception, item.TestValidation.TestValidationStatus);
            Assert.True(item.IsDirty());
            item.TestValidation.ExceptionForDisplayList[0].OverrideMessage = "  ";
            Assert.False(item.AreAllExceptionOverridesProcessed());
            item.TestValidation.ExceptionForDisplayList[0].OverrideMessage = "relabeled";
            Assert.True(item.AreAllExceptionOverridesProcessed());
        }

        [Fact]
        public void BloodUnitTab_Accept_SavesUnitAndOverride()
        {
            var item = UnitItem("W000000000092");
            item.BloodUnitModel = BloodUnitModel.GetBloodUnits("500", "W000000000092").Single();
            item.TestValidation.ExceptionForDisplayList[0].OverrideMessage = "relabeled";

            // What BloodUnitTabViewModel.OnAcceptCommand puts into the model before AcceptTests.
            item.PendingTestModel.ReviewComment = item.ReviewComment;
            item.PendingBloodUnitTestModel.BloodUnitModel = item.BloodUnitModel.Clone();
            item.PendingTestModel.TestValidation = item.TestValidation.Clone();
            bool workloadIsDefined = true;
            PendingBloodUnitTest.AcceptTests(LogonUser.LogonUserDivisionCode, new List<IPendingBloodUnitTestModel> { item.PendingBloodUnitTestModel }, ref workloadIsDefined);

            Assert.False(workloadIsDefined);
            Assert.Null(UnitItem("W000000000092"));
            var accepted = UnitItem("W000000000092", PendingTestStatus.Accepted);
            Assert.Equal((Guid.Parse("e9000000-0000-0000-0000-000000000002"), TestValidationStatus.Exception), (accepted.BloodUnitModel.BloodUnitGuid, accepted.TestValidation.TestValidationStatus));
        }

        [Fact]
        public void BloodUnitTab_Reject_SavesReviewComment()
        {
            var item = UnitItem("W000000000093");
            item.ReviewComment = "unit not in inventory";
            Assert.True(item.IsDirty());

            item.PendingTestModel.ReviewComment = item.ReviewComment;
            PendingBloodUnitTest.RejectTests(new List<IPendingBloodUnitTestModel> { item.PendingBloodUnitTestModel });

            Assert.Null(UnitItem("W000000000093"));
            Assert.Equal("unit not in inventory", UnitItem("W000000000093", PendingTestStatus.Rejected).ReviewComment);
        }
    }
}
