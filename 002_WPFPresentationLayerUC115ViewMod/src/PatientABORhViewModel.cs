/*
 * Sets up the ABORh tab for a patient specimen. It passes the patient, specimen UID, host form and
 * test rows to SpecimenTabViewModel along with this tab's help file, and adds no behaviour of its
 * own.
 */
using System.Collections.Generic;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using renrelio.vbecs.GUI;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    public class PatientABORhViewModel : SpecimenTabViewModel
    {
        public PatientABORhViewModel(Patient patient, 
                                     string specimentUid, 
                                     VbecsBaseForm vbecsBaseForm,
                                     IEnumerable<SpecimenItemViewModel> patientAboRhTestList)
            : base(patient, specimentUid, vbecsBaseForm, patientAboRhTestList, StrRes.HelpFiles.UC115.AutomatedTestingPatientAboRhTab())
        {
        }
    }
}
