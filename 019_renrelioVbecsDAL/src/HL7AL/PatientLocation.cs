using System;
using System.Data.SqlClient;
using renrelio.vbecs.Common;

namespace renrelio.vbecs.DAL.HL7AL
{
    /// <summary>
    /// Where a patient is, as the admission (ADT) messages of the hospital system report it.
    /// </summary>
    public class PatientLocation
    {
        public string LocationName { get; private set; }
        public string RoomBed { get; private set; }
        public DateTime AdmitDateTime { get; private set; }

        /// <summary>
        /// The latest location of the patient, or null when none was reported.
        /// </summary>
        public static PatientLocation GetCurrentPatientLocation(Guid patientGuid)
        {
            var table = StoredProcedure.GetDataTable("dbo.spGetCurrentPatientLocation", new[] { new SqlParameter("@patient", patientGuid) });
            if (table.Rows.Count == 0)
                return null;
            var row = table.Rows[0];
            return new PatientLocation
            {
                LocationName = StDbNullConvert.ToString(row["LocationName"]),
                RoomBed = StDbNullConvert.ToString(row["RoomBed"]),
                AdmitDateTime = (DateTime)row["AdmitDateTime"]
            };
        }

        public static string GetName(PatientLocation location)
        {
            return location == null ? "" : location.LocationName;
        }

        public static string GetToolTip(PatientLocation location)
        {
            return location == null ? "Patient location: none on record"
                : string.Format("Patient location: {0} {1}, admitted {2:g}", location.LocationName, location.RoomBed, location.AdmitDateTime);
        }
    }
}
