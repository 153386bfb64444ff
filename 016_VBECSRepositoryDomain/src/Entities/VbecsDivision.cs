/*
 * Holds the settings of one division as plain mutable properties with no behaviour of their own.
 * Every value is whatever the loading code assigns, with no defaults or checks. RowVersion keeps
 * the version bytes that were read with the row.
 */
using System;

namespace VBECS.RepositoryDomain.Entities
{
    /// <summary>
    /// A VBECS division as the legacy repository loads it.
    /// </summary>
    public class VbecsDivision
    {
        public Guid Id { get; set; }
        public string DivisionName { get; set; }
        public string DivisionCode { get; set; }
        public bool IsActive { get; set; }
        public int LockInactivityTimeout { get; set; }
        public Guid NationalFacilityId { get; set; }
        public int LabelPrinterEndPointId { get; set; }
        public string ReportPrinter { get; set; }
        public int AccessionAreaId { get; set; }
        public bool ObserverDst { get; set; }
        public char TimeZoneId { get; set; }
        public bool IsFullService { get; set; }
        public bool LabelPrinterUseIndicator { get; set; }
        public byte[] RowVersion { get; set; }
        public Guid LocalSupplierId { get; set; }
    }
}
