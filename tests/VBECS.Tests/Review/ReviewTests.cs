using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using WPF.PresentationLayer.UC115.ViewModels;
using Xunit;

namespace VBECS.Tests.Review
{
    /// <summary>
    /// The review screens (002) on the seed rows of 20_uc115.sql. The patient selection, the tabs and
    /// their commands (and so the legacy client's start, which builds them) reach WinForms or WPF, which
    /// do not load here: what runs is one level down, the search parse and the rows (item view models).
    /// </summary>
    public class ReviewTests
    {
        public ReviewTests()
        {
            Db.Configure();
        }

        /// <summary>PatientSelectionViewModel's own parse; its search goes on to WPF's Application.</summary>
        [Theory]
        [InlineData("d6789", "D", "6789")]
        [InlineData("123-45", "", "123-45")]
        [InlineData("doe, j", "DOE, J", "")]
        [InlineData("#12", "", "")]
        public void PatientSearch_ParseSearchString_InitialAndLastFourThenIdThenName(string search, string name, string id)
        {
            var args = new object[] { search, null, null };
            typeof(PatientSelectionViewModel).GetMethod("ParseSearchString", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(RuntimeHelpers.GetUninitializedObject(typeof(PatientSelectionViewModel)), args);

            Assert.Equal((name, id), ((string)args[1], (string)args[2]));
        }

        [Fact]
        public void XMatchItem_ChosenUnitRevalidatesAndInterpIsAChange()
        {
            var test = PendingSpecimenTest.GetPendingSpecimenTests(Guid.Parse("b1000000-0000-0000-0000-000000000001"), PendingTestStatus.AwaitingTesting);
            var xm = new SpecimenXMatchItemViewModel(test.OfType<PendingSpecimenXMatchModel>().Single());
            Assert.Equal(("C", TestValidationStatus.NotValidated, false), (xm.SelectedXMatchInterp.TestResultId, xm.TestValidation.TestValidationStatus, xm.IsDirty()));

            xm.SelectedXMatchInterp = xm.XMatchInterpList.Single(x => x.TestResultId == "G");
            Assert.True(xm.IsDirty());
            xm.BloodUnitModel = BloodUnitModel.GetBloodUnits("500", "W000000000001")[0];
            Assert.Equal(TestValidationStatus.ValidTest, xm.TestValidation.TestValidationStatus);
        }

        [Fact]
        public void BloodUnitItem_OverrideIsAChangeAndAChosenUnitIsValidatedAnew()
        {
            var test = PendingBloodUnitTest.GetPendingBloodUnitTests("500", PendingTestStatus.AwaitingTesting).Single(x => x.BloodUnitId == "W000000000002");
            var item = new BloodUnitItemViewModel(test);
            Assert.False(item.IsDirty() || item.AreAllExceptionOverridesProcessed());

            item.TestValidation.ExceptionForDisplayList[0].OverrideMessage = "relabeled";
            Assert.True(item.IsDirty() && item.AreAllExceptionOverridesProcessed());

            // The product code dialog's choice: the same unit again, its exception not yet overridden.
            item.BloodUnitModel = BloodUnitModel.GetBloodUnits("500", "W000000000002").Single();
            Assert.False(item.IsDirty() || item.AreAllExceptionOverridesProcessed());
        }
    }
}
