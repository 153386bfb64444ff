/*
 * Sets up the ABS specimen tab. It hands the rows to SpecimenTabViewModel with the ABS help file,
 * then decides once, while the tab is being built, which of the five SC columns to show.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using renrelio.vbecs.GUI;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    public class PatientABSViewModel : SpecimenTabViewModel
    {
        /// <summary>
        /// Visible when at least one ABS row has a non-null value in the matching SC slot,
        /// otherwise Collapsed. These are set only in the constructor and raise no change
        /// notification, so later edits to the rows do not update them.
        /// </summary>
        public Visibility SC1Visibility { get; private set; }
        public Visibility SC2Visibility { get; private set; }
        public Visibility SC3Visibility { get; private set; }
        public Visibility SC4Visibility { get; private set; }
        public Visibility SC5Visibility { get; private set; }

        public PatientABSViewModel(Patient patient,
                                   string specimentUid,
                                   VbecsBaseForm vbecsBaseForm,
                                   IEnumerable<SpecimenItemViewModel> pendingSpecimenTestList)
            : base(patient, specimentUid, vbecsBaseForm, pendingSpecimenTestList, StrRes.HelpFiles.UC115.AutomatedTestingPatientAbsTab())
        {
            // Rows whose test model is not a PendingSpecimenAbsModel turn into null in the Select
            // and are dropped by the Where. An empty or non-ABS list therefore leaves every SC
            // column Collapsed. The query is lazy, so each Any below enumerates the rows again.
            IEnumerable<PendingSpecimenAbsModel> abModels = pendingSpecimenTestList.Select(x => x.PendingSpecimenTestModel as PendingSpecimenAbsModel).Where(w => w != null);
            SC1Visibility = abModels.Any(x => x.SC1 != null) ? Visibility.Visible : Visibility.Collapsed;
            SC2Visibility = abModels.Any(x => x.SC2 != null) ? Visibility.Visible : Visibility.Collapsed;
            SC3Visibility = abModels.Any(x => x.SC3 != null) ? Visibility.Visible : Visibility.Collapsed;
            SC4Visibility = abModels.Any(x => x.SC4 != null) ? Visibility.Visible : Visibility.Collapsed;
            SC5Visibility = abModels.Any(x => x.SC5 != null) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
