/*
 * Sets up the antigen typing tab for a patient specimen. It forwards the patient, specimen UID,
 * host form and pending test rows to SpecimenTabViewModel with the antigen typing help file, and
 * adds nothing else.
 */
using System.Collections.Generic;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using renrelio.vbecs.GUI;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    public class PatientAntigenTypingViewModel : SpecimenTabViewModel
    {
        public PatientAntigenTypingViewModel(Patient patient,
                                             string specimentUid,
                                             VbecsBaseForm vbecsBaseForm,
                                             IEnumerable<SpecimenItemViewModel> pendingSpecimenTestList)
            : base(patient, specimentUid, vbecsBaseForm, pendingSpecimenTestList, StrRes.HelpFiles.UC115.AutomatedTestingPatientAntigenTypingTab())
        {
        }
    }
}
