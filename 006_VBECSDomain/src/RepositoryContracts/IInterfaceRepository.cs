using System.Collections.Generic;
using VBECS.Domain.Entities.Interfacing;

namespace VBECS.Domain.RepositoryContracts
{
    public interface IInterfaceRepository
    {
        IEnumerable<Service> GetServices();
        IEnumerable<ExternalInterface> GetInterfaces();
        void Update(Service service);
        /// <summary>
        /// Throws DBConcurrencyException when the interface's version is no longer the one given (empty: no check).
        /// </summary>
        void Update(ExternalInterface externalInterface);
    }
}
