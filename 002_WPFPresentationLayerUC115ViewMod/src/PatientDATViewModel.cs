/*
 * Sets up the DAT tab for a patient specimen. It passes the patient, specimen UID, host form and
 * pending rows to SpecimenTabViewModel with the DAT help file, and has no behaviour of its own.
 */
using System.Collections.Generic;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using renrelio.vbecs.GUI;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    public class PatientDATViewModel : SpecimenTabViewModel
    {
        public PatientDATViewModel(Patient patient, 
                                   string specimentUid, 
                                   VbecsBaseForm vbecsBaseForm,
                                   IEnumerable<SpecimenItemViewModel> pendingSpecimenTestList)
            : base(patient, specimentUid, vbecsBaseForm, pendingSpecimenTestList, StrRes.HelpFiles.UC115.AutomatedTestingPatientDatTab())
        {
        }
    }
}
