using System;

namespace VBECS.RepositoryDomain.Entities
{
    /// <summary>
    /// A VistA division (associated institution) mapped to the VBECS division whose code is MappedTo.
    /// </summary>
    public class MappedDivision
    {
        public Guid Id { get; set; }
        public string DivisionCode { get; set; }
        public string MappedTo { get; set; }
        public bool IsActive { get; set; }
        public byte[] RowVersion { get; set; }
    }
}
