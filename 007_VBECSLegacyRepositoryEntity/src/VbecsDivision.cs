/*
 * Reads division data through stored procedures and turns each result row into a domain object.
 * The two FindMappedDivisions overloads return associated-institution mappings, one filtered by a
 * division code and one unfiltered, and each fills its list through its own row mapper.
 * SingleOrDefault, Single and FindVbecsDivisions return VbecsDivision entities built by load, with
 * Single layered on SingleOrDefault. No state is shared between calls, and each method issues its
 * own query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using renrelio.vbecs.Common;
using VBECS.Common2.Message;
using VBECS.RepositoryDomain.Entities;
using SqlParameter = System.Data.SqlClient.SqlParameter;

namespace VBECS.LegacyRepository.Entity
{
    class VbecsDivision
    {
        /// <summary>
        /// Load mapped divisions by division code
        /// </summary>
        /// <param name="divisionCode">The division code</param>
        /// <returns>The mapped divisions</returns>
        public static IEnumerable<MappedDivision> FindMappedDivisions(string divisionCode)
        {
            // Rows are added in the order the stored procedure returns them, and an empty table
            // gives an empty list rather than null.
            var retValue = new List<MappedDivision>();

            // The code is sent as given, with no trimming, as a VarChar parameter.
            var divisionCodeParam = new SqlParameter("@divisioncode", SqlDbType.VarChar) {Value = divisionCode};
            var sp = "dbo.spGetAssociatedInstitutionByDivision";
            var parameters = new[] {divisionCodeParam};
            var dt = StoredProcedure.GetDataTable(sp, parameters);

            foreach (DataRow dataRow in dt.Rows)
            {
                retValue.Add(load_mapped_division_with_status(dataRow));
            }

            return retValue;
        }

        /// <summary>
        /// Unlike load_mapped_division, this mapper reads IsActive from RecordStatusCode and
        /// carries RowVersion.
        /// </summary>
        private static MappedDivision load_mapped_division_with_status(DataRow dtRow)
        {
            return new MappedDivision
            {
                Id = StDbNullConvert.ToGuid(dtRow["AssociatedInstitutionGuid"]),
                DivisionCode = StDbNullConvert.ToString(dtRow["InstitutionDivisionCode"]).Trim(),
                MappedTo = StDbNullConvert.ToString(dtRow["DivisionCode"]),
                IsActive = Utility.GetIsActiveStatusByStatusCode(dtRow["RecordStatusCode"]),
                RowVersion = StDbNullConvert.ToRowversion(dtRow["RowVersion"])
            };
        }

        /// <summary>
        /// Passes an empty parameter array and maps rows with load_mapped_division, so every result
        /// reports IsActive as true and leaves RowVersion unset.
        /// </summary>
        public static IEnumerable<MappedDivision> FindMappedDivisions()
        {
            var result = new List<MappedDivision>();

            var parameters = new SqlParameter[0];
            var dt = StoredProcedure.GetDataTable("dbo.spGetVbecsAssociatedInstitution", parameters);

            foreach (DataRow dataRow in dt.Rows)
            {
                result.Add(load_mapped_division(dataRow));
            }

            return result;
        }

        private static MappedDivision load_mapped_division(DataRow dtRow)
        {
            return new MappedDivision
            {
                Id = StDbNullConvert.ToGuid(dtRow["AssociatedInstitutionGuid"]),
                DivisionCode = StDbNullConvert.ToString(dtRow["InstitutionDivisionCode"]).Trim(),
                MappedTo = StDbNullConvert.ToString(dtRow["DivisionCode"]),
                IsActive = true
            };
        }

        public static VBECS.RepositoryDomain.Entities.VbecsDivision SingleOrDefault(Guid id)
        {
            var paramDivisionGuid = new SqlParameter("@divisionguid", SqlDbType.UniqueIdentifier) { Value = id };

            var result = StoredProcedure.GetDataTable("dbo.spGetVbecsDivisionByGUID", new[] { paramDivisionGuid });

            // Zero rows yields null, and if several rows come back, only the first is mapped.
            if (result.Rows.Count <= 0)
                return null;

            return load(result.Rows[0]);
        }

        public static VBECS.RepositoryDomain.Entities.VbecsDivision Single(Guid id)
        {
            var retValue = SingleOrDefault(id);

            // Turns the null from SingleOrDefault into a NotFound BusinessException that carries
            // the requested Guid.
            if (retValue == null)
                throw new BusinessException(BusinessExceptionEnum.NotFound, $"No VBECS division was found by provided Guid [{id}]");

            return retValue;
        }

        public static IEnumerable<VBECS.RepositoryDomain.Entities.VbecsDivision> FindVbecsDivisions()
        {
            // Sending false for @activeonly asks for inactive divisions as well as active ones.
            var paramActiveOnly = new SqlParameter("@activeonly", SqlDbType.Bit) { Value = false };
            var parameters = new[] { paramActiveOnly };

            var result = StoredProcedure.GetDataTable("dbo.spGetVbecsDivisions", parameters);

            // Because the method uses yield return, the query runs only when the result is
            // enumerated, and it runs again on each new enumeration.
            foreach (DataRow dataRow in result.Rows)
            {
                yield return load(dataRow);
            }
        }

        private static VBECS.RepositoryDomain.Entities.VbecsDivision load(DataRow dtRow)
        {
            // DivisionCode uses a null-conditional Trim, so a null code stays null.
            // ServiceTypeIndicator and LabelPrinterUseIndicator are cast directly rather than
            // through StDbNullConvert, so a DBNull in either column throws InvalidCastException.
            return new VBECS.RepositoryDomain.Entities.VbecsDivision
            {
                Id = StDbNullConvert.ToGuid(dtRow["DivisionGuid"]),
                DivisionName = StDbNullConvert.ToString(dtRow["DivisionName"]),
                DivisionCode = StDbNullConvert.ToString(dtRow["DivisionCode"])?.Trim(),
                IsActive = Utility.GetIsActiveStatusByStatusCode(dtRow["RecordStatusCode"]),
                LockInactivityTimeout = StDbNullConvert.ToInt32(dtRow["LockInactivityTimeoutMin"]),
                NationalFacilityId = StDbNullConvert.ToGuid(dtRow["FacilityGuid"]),
                LabelPrinterEndPointId = StDbNullConvert.ToInt32(dtRow["LabelPrinterEndPointId"]),
                ReportPrinter = StDbNullConvert.ToString(dtRow["PrinterName"]),
                AccessionAreaId = StDbNullConvert.ToInt32(dtRow["AccessionAreaId"]),
                ObserverDst = is_observe_dst(StDbNullConvert.ToInt32(dtRow["DaylightSavingsTypeId"])),
                TimeZoneId = StDbNullConvert.ToChar(dtRow["TimeZoneId"]),
                IsFullService = (Boolean)dtRow["ServiceTypeIndicator"],
                LabelPrinterUseIndicator = (Boolean)dtRow["LabelPrinterUseIndicator"],
                RowVersion = StDbNullConvert.ToRowversion(dtRow["RowVersion"]),
                LocalSupplierId = StDbNullConvert.ToGuid(dtRow["LocalSupplierGuid"])
            };
        }

        /// <summary>
        /// Returns true only for type id 2. Id 3 skips the assignment and stays false, and any
        /// other id, such as 1, compares unequal to 2 and also gives false.
        /// </summary>
        private static bool is_observe_dst(int daylightSavingsTypeId)
        {
            var isObserveDst = false;
            if (daylightSavingsTypeId != 3)
                isObserveDst = daylightSavingsTypeId == 2;
            return isObserveDst;
        }
    }
}
