/*
 * A patient read from the database, either by its guid through dbo.spGetPatient or from a row of
 * another query that carries the same columns. Both paths fill the fields through load.
 * PatientWithPendingSpecimenTestModel pairs one such patient with one specimen.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using renrelio.vbecs.Common;

namespace renrelio.vbecs.BOL
{
    public class Patient
    {
        /// <summary>
        /// Loads the patient; an unknown patient keeps empty fields.
        /// </summary>
        public Patient(Guid patientGuid)
        {
            PatientGuid = patientGuid;
            var table = StoredProcedure.GetDataTable("dbo.spGetPatient", new[] { new SqlParameter("@patient", patientGuid) });
            // Only the first row is read. With no row, every field except PatientGuid stays null
            // rather than empty.
            if (table.Rows.Count > 0)
                load(table.Rows[0]);
        }

        /// <summary>
        /// The row must hold PatientGuid plus every column that load reads.
        /// </summary>
        internal Patient(DataRow row)
        {
            PatientGuid = StDbNullConvert.ToGuid(row["PatientGuid"]);
            load(row);
        }

        public Guid PatientGuid { get; }
        public string LastName { get; private set; }
        public string FirstName { get; private set; }
        public string DisplayPatientID { get; private set; }
        public DateTime? DateOfBirth { get; private set; }
        public string Sex { get; private set; }
        public string AboRh { get; private set; }

        public string GetPatientHistoricABORhForTooltip()
        {
            return AboRh == null ? "No historic ABO/Rh on record" : "Historic ABO/Rh: " + AboRh;
        }

        private void load(DataRow row)
        {
            LastName = StDbNullConvert.ToString(row["LastName"]);
            FirstName = StDbNullConvert.ToString(row["FirstName"]);
            DisplayPatientID = StDbNullConvert.ToString(row["DisplayPatientId"]);
            // Unlike the fields converted by StDbNullConvert, DateOfBirth and AboRh use as, so
            // DBNull gives null rather than an empty value; the tooltip text checks for that null.
            DateOfBirth = row["DateOfBirth"] as DateTime?;
            Sex = StDbNullConvert.ToString(row["Sex"]);
            AboRh = row["AboRh"] as string;
        }
    }

    public class PatientWithPendingSpecimenTestModel
    {
        public Patient Patient { get; internal set; }
        public string SpecimenUid { get; internal set; }
        public Guid PatientSpecimenGuid { get; internal set; }
    }
}
