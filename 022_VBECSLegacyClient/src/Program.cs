using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using renrelio.vbecs.GUI;
using renrelio.vbecs.GUI.WPF;
using WPF.PresentationLayer.UC115.ViewModels;
using WPF.PresentationLayer.UC115.Views;

namespace VBECS.LegacyClient
{
    /// <summary>
    /// Legacy client start: signs the user on to the division of the settings file and opens the
    /// automated-testing reviews (patient selection, blood unit review) that have tests awaiting review.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var settings = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "legacyclient.settings.json")));
            StoredProcedure.ProviderName = settings["ProviderName"];
            StoredProcedure.ConnectionString = settings["ConnectionString"];
            LogonUser.LogonUserDivisionCode = settings["DivisionCode"];
            foreach (var function in settings["AuthorizedFunctions"].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                LogonUser.AuthorizedFunctions.Add(Enum.Parse<FunctionCode>(function));

            Application.EnableVisualStyles();
            // The view models defer work to the WPF dispatcher of the application.
            new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };

            var forms = new List<FrmWPFContainer>();
            if (PendingSpecimenTest.GetPatientsWithPendingSpecimenTests(LogonUser.LogonUserDivisionCode, PendingTestStatus.AwaitingTesting).Any())
                forms.Add(ViewConstructor.CreateFormAndView<PatientSelectionView, FrmWPFContainer>());
            var bloodUnitTests = PendingBloodUnitTest.GetPendingBloodUnitTests(LogonUser.LogonUserDivisionCode, PendingTestStatus.AwaitingTesting);
            if (bloodUnitTests.Any())
                forms.Add(CreateBloodUnitReview(bloodUnitTests));

            if (!forms.Any())
            {
                GuiMessenger.ShowMessageBox(new StringResourceItem("No patient specimen or blood unit has automated tests awaiting review."));
                return;
            }

            // The client ends when the last of its review forms closes.
            int open = forms.Count;
            foreach (var form in forms)
            {
                form.FormClosed += (s, e) => { if (--open == 0) Application.ExitThread(); };
                form.Show();
            }
            Application.Run();
        }

        /// <summary>
        /// The blood unit review, made as PatientSelectionViewModel.OnOKCommand makes a specimen's form: the tab
        /// view model over one row per test, with the lock function, texts and help topic that its host sets.
        /// </summary>
        private static FrmWPFContainer CreateBloodUnitReview(IEnumerable<IPendingBloodUnitTestModel> tests)
        {
            var frm = ViewConstructor.CreateFormAndView<BloodUnitAboRhView, FrmWPFContainer>();
            frm.MaximizeBox = true;
            frm.MinimizeBox = true;
            const string header = "Automated Testing - Pending Blood Unit Tests";
            var viewModel = new BloodUnitTabViewModel(frm, tests.Select(t => new BloodUnitItemViewModel(t)), StrRes.HelpFiles.UC115.AutomatedTestingBloodUnitAboRhTab())
            {
                LockFunction = LockFunctions.UC_115_AUTOMATED_TEST_PERFORM_UNASSIGNED_TESTS,
                LogoHeaderText = header,
                FormText = "VBECS - " + header
            };
            // As the view's DataContext it gives the form its lock function and title.
            frm.WPFUserControl.DataContext = viewModel;
            frm.SetThisHelpFile(frm, viewModel.HelpFileTopic);
            return frm;
        }
    }
}
