/*
 * Static data access for division settings, built on the legacy StoredProcedure helper. Two
 * readers call parameterless procedures and turn their rows into facilities and time zones, using
 * ToList so the table is read only once. Two writers pass a division's settings, or a
 * division-code mapping, to update procedures. Nulls from the database go through StDbNullConvert,
 * and the private Facility type maps one facility row onto NationalFacility.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using renrelio.vbecs.Common;
using VBECS.Common2.Dto.Divisions;
using VBECS.Domain.Entities.Divisions;
using SqlParameter = System.Data.SqlClient.SqlParameter;

namespace VBECS.LegacyRepository.Entity
{
    /// <summary>
    /// The facilities and time zones a division can take, and the saving of a division's settings
    /// and mappings.
    /// </summary>
    static class DivisionSettings
    {
        public static IEnumerable<NationalFacility> FindFacilities()
        {
            var dt = StoredProcedure.GetDataTable("dbo.spGetFacilities", new SqlParameter[0]);
            return dt.Rows.Cast<DataRow>().Select(r => new Facility(r)).ToList();
        }

        public static IEnumerable<TimeZoneDto> FindTimeZones()
        {
            var dt = StoredProcedure.GetDataTable("dbo.spGetTimeZones", new SqlParameter[0]);
            // TimeZoneId is read as a single char; Update sends it back as a one-character string.
            return dt.Rows.Cast<DataRow>().Select(r => new TimeZoneDto(StDbNullConvert.ToChar(r["TimeZoneId"]), StDbNullConvert.ToString(r["TimeZoneName"]))).ToList();
        }

        public static void Update(VBECS.RepositoryDomain.Entities.VbecsDivision division, byte[] expectedVersion)
        {
            // The active flag is sent as status code A or I, and expectedVersion is passed
            // unchanged as @rowversion.
            StoredProcedure.ExecuteNonQuery("dbo.spUpdateVbecsDivision", new[]
            {
                new SqlParameter("@divisionguid", SqlDbType.UniqueIdentifier) { Value = division.Id },
                new SqlParameter("@facilityguid", SqlDbType.UniqueIdentifier) { Value = division.NationalFacilityId },
                new SqlParameter("@timezoneid", SqlDbType.Char) { Value = division.TimeZoneId.ToString() },
                new SqlParameter("@observedst", SqlDbType.Bit) { Value = division.ObserverDst },
                new SqlParameter("@recordstatuscode", SqlDbType.Char) { Value = division.IsActive ? "A" : "I" },
                new SqlParameter("@rowversion", SqlDbType.VarBinary) { Value = expectedVersion }
            });
        }

        public static void MapDivision(string divisionCode, string mappedTo)
        {
            // The code being mapped goes to @institutiondivisioncode as VarChar, and the target
            // code goes to @divisioncode as Char.
            StoredProcedure.ExecuteNonQuery("dbo.spMapAssociatedInstitution", new[]
            {
                new SqlParameter("@institutiondivisioncode", SqlDbType.VarChar) { Value = divisionCode },
                new SqlParameter("@divisioncode", SqlDbType.Char) { Value = mappedTo }
            });
        }

        private class Facility : NationalFacility
        {
            public Facility(DataRow r) : base(StDbNullConvert.ToGuid(r["FacilityGuid"]), StDbNullConvert.ToString(r["FacilityName"]), StDbNullConvert.ToString(r["FdaRegistrationNumber"]))
            {
                IccbbaRegNo = StDbNullConvert.ToString(r["IccbbaRegistrationNumber"]);
                FacilityAddress = new Address(StDbNullConvert.ToString(r["AddressLine"]), StDbNullConvert.ToString(r["AddressCity"]), StDbNullConvert.ToString(r["StateCode"]),
                    StDbNullConvert.ToString(r["AddressZipCode"]), StDbNullConvert.ToString(r["PhoneNumber"]), StDbNullConvert.ToString(r["FaxNumber"]));
                // Both indicators are cast directly, so a null in either column throws
                // InvalidCastException instead of giving false.
                CollectionFacility = (bool)r["CollectionIndicator"];
                TestingFacility = (bool)r["TestingIndicator"];
                ActiveFacility = Utility.GetIsActiveStatusByStatusCode(r["RecordStatusCode"]);
            }
        }
    }
}
