/*
 * View model of one specimen's automated testing review form. The constructor loads the specimen's
 * tests awaiting testing and wraps each in a row view model, with crossmatch tests in their own
 * subclass. It splits the rows over five tab view models by test model type and selects the first
 * tab that has rows. Through the shared Messenger it closes the form once a review leaves every
 * tab empty. It asks before a close that would discard dirty rows, and it unregisters from the
 * Messenger when the form has closed.
 */
using System;
using System.Linq;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using renrelio.vbecs.GUI;
using renrelio.vbecs.GUI.WPF;
using WPF.PresentationLayer.Resources;
using WPF.PresentationLayer.UC115.Events;
using DialogResult = System.Windows.Forms.DialogResult;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    /// <summary>
    /// The review form of one specimen: a tab per kind of test pending review. The form is
    /// aborted when the specimen has none left, and closes when the last one is reviewed.
    /// </summary>
    public class SpecimenTabsViewModel : ViewModelBase
    {
        /// <summary>
        /// -1 means no tab is shown; the setter skips the help topic for it.
        /// </summary>
        private int _selectedTabIndex = -1;

        public SpecimenTabsViewModel(Patient patient, Guid patientSpecimenGuid, FrmWPFContainer form)
        {
            PatientSpecimenGuid = patientSpecimenGuid;
            VbecsBaseForm = form;

            var tests = PendingSpecimenTest.GetPendingSpecimenTests(patientSpecimenGuid, PendingTestStatus.AwaitingTesting);
            if (!tests.Any())
            {
                // The constructor returns early here, so the tabs, the Messenger registration and
                // the close handlers are never set up.
                form.DialogResult = DialogResult.Abort;
                return;
            }

            // The tests were fetched for one specimen guid, so the first test's SpecimenUid names
            // the specimen in the header.
            string specimenUid = tests[0].SpecimenUid;
            LogoHeaderText = "Automated Testing - " + patient.LastName + ", " + patient.FirstName + " - Specimen " + specimenUid;
            FormText = "VBECS - " + LogoHeaderText;

            // The crossmatch tab takes its rows with OfType on the subclass; the other tabs filter
            // on the test model's type.
            var items = tests.Select(t => t is PendingSpecimenXMatchModel x ? new SpecimenXMatchItemViewModel(x) : new SpecimenItemViewModel(t)).ToList();
            AboRhTab = new PatientABORhViewModel(patient, specimenUid, form, items.Where(x => x.PendingTestModel is PendingSpecimenAboRhModel));
            AbsTab = new PatientABSViewModel(patient, specimenUid, form, items.Where(x => x.PendingTestModel is PendingSpecimenAbsModel));
            AntigenTypingTab = new PatientAntigenTypingViewModel(patient, specimenUid, form, items.Where(x => x.PendingTestModel is PendingSpecimenAntigenTypingModel));
            DatTab = new PatientDATViewModel(patient, specimenUid, form, items.Where(x => x.PendingTestModel is PendingSpecimenDatModel));
            XMatchTab = new PatientXMatchViewModel(patient, specimenUid, form, items.OfType<SpecimenXMatchItemViewModel>());
            // The array order sets the tab indexes, from 0 for ABO/Rh to 4 for crossmatch;
            // SelectedTabIndex indexes this array.
            Tabs = new SpecimenTabViewModel[] { AboRhTab, AbsTab, AntigenTypingTab, DatTab, XMatchTab };
            // FindIndex returns -1 only when no tab has a row, which happens when no test matches
            // any of the five model types.
            SelectedTabIndex = Array.FindIndex(Tabs, t => t.PendingSpecimenList.Any());

            Messenger.Default.Register<PendingTestReviewedEvent>(this, e =>
            {
                // The check runs after every review message from any sender; the form closes only
                // when no tab has rows left.
                if (Tabs.All(t => !t.PendingSpecimenList.Any()))
                    form.Close();
            });
            // Closing is cancelled only when some tab is dirty and the user does not answer Yes;
            // with no dirty tab no question is asked.
            form.FormClosing += (s, e) => e.Cancel = Tabs.Any(t => t.IsDirty()) &&
                GuiMessenger.ShowMessageBox(form, new StringResourceItem("Close and discard the changes not saved?", StringResourceType.Confirmation)) != DialogResult.Yes;
            // After this the Messenger no longer holds this view model, so the closed form's
            // handler stops running.
            form.FormClosed += (s, e) => Messenger.Default.Unregister(this);
        }

        public Guid PatientSpecimenGuid { get; private set; }

        public PatientABORhViewModel AboRhTab { get; private set; }
        public PatientABSViewModel AbsTab { get; private set; }
        public PatientAntigenTypingViewModel AntigenTypingTab { get; private set; }
        public PatientDATViewModel DatTab { get; private set; }
        public PatientXMatchViewModel XMatchTab { get; private set; }
        public SpecimenTabViewModel[] Tabs { get; private set; }

        /// <summary>
        /// The tab shown; F1 opens its help topic.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                _selectedTabIndex = value;
                RaisePropertyChanged(() => SelectedTabIndex);
                // With -1 there is no tab to take a help topic from.
                if (value >= 0)
                    VbecsBaseForm.SetThisHelpFile(VbecsBaseForm, Tabs[value].HelpFileTopic);
            }
        }
    }
}
