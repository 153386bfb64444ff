using System;
using renrelio.vbecs.BOL;
using renrelio.vbecs.GUI;
using renrelio.vbecs.GUI.WPF;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    /// <summary>
    /// A row of the patient selection list: one specimen of a patient with tests pending review.
    /// </summary>
    public class PatientSelectionItemViewModel
    {
        public PatientSelectionItemViewModel(PatientWithPendingSpecimenTestModel patientWithSpecimen)
        {
            PatientWithSpecimen = patientWithSpecimen;
        }

        public PatientWithPendingSpecimenTestModel PatientWithSpecimen { get; private set; }

        public Guid PatientGuid
        {
            get { return PatientWithSpecimen.Patient.PatientGuid; }
        }
    }

    /// <summary>
    /// The bar showing the selected patient.
    /// </summary>
    public class PatientInfoBarViewModel : ViewModelBase
    {
        public PatientInfoBarViewModel(Patient patient, VbecsBaseForm vbecsBaseForm)
        {
            Patient = patient;
            VbecsBaseForm = vbecsBaseForm;
        }

        public Patient Patient { get; private set; }
    }
}
