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
using WPF.PresentationLayer.UC115.Views;

namespace VBECS.LegacyClient
{
    /// <summary>
    /// Legacy client start: signs the user on to the division of the settings file and opens the
    /// automated-testing review (patient selection) when tests await review.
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

            if (!PendingSpecimenTest.GetPatientsWithPendingSpecimenTests(LogonUser.LogonUserDivisionCode, PendingTestStatus.AwaitingTesting).Any())
            {
                GuiMessenger.ShowMessageBox(new StringResourceItem("No patient specimen has automated tests awaiting review."));
                return;
            }

            Application.Run(ViewConstructor.CreateFormAndView<PatientSelectionView, FrmWPFContainer>());
        }
    }
}
