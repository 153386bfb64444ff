using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VBECS.Contract.Interfaces
{
    public enum DivisionStateEnum
    {
        Active,
        Inactive,
        VistAOnly
    }

    /// <summary>
    /// A VistA division with its VBECS division, if any.
    /// </summary>
    public interface IDivision
    {
        Guid Id { get; }
        Guid? VbecsId { get; }
        string DivisionCode { get; }
        string DivisionName { get; }
        DivisionStateEnum State { get; }
    }

    /// <summary>
    /// Every division a VistA division code can name, once each.
    /// </summary>
    public interface IDivisionsPresenter
    {
        Task<IEnumerable<IDivision>> GetDivisionsAsync();
    }
}
