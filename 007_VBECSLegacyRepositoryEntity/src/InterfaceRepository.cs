/*
 * Reads and writes the local services and the external interfaces through stored procedures.
 * GetServices builds each Service with a localhost end point made from its port. GetInterfaces
 * builds each ExternalInterface with optional main and broker end points through end_point and
 * keeps the row version it read. Of the two Update overloads, only the interface update checks the
 * procedure's result, and it turns a zero result into DBConcurrencyException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using renrelio.vbecs.Common;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Domain.Entities.Interfacing;
using VBECS.Domain.RepositoryContracts;
using VBECS.Shared.Contracts;
using SqlParameter = System.Data.SqlClient.SqlParameter;

namespace VBECS.LegacyRepository
{
    /// <summary>
    /// The external interfaces and local services of the VBECS database, through stored procedures.
    /// </summary>
    public class InterfaceRepository : IInterfaceRepository
    {
        public IEnumerable<Service> GetServices()
        {
            // The address is fixed to "localhost" as a host name; only the port is read from the
            // row.
            return StoredProcedure.GetDataTable("dbo.spGetVbecsServices", new SqlParameter[0]).Rows.Cast<DataRow>().Select(x =>
                new Service(StDbNullConvert.ToGuid(x["ServiceGuid"]), StDbNullConvert.ToString(x["DisplayName"]),
                    new VbecsEndPointDto(StDbNullConvert.ToInt32(x["PortNumber"]), "localhost", VbecsEndPointAddressTypeEnum.HostName))
                {
                    // A null AckTimeout means no transmission controls at all, and
                    // RetransmitAttempts is read only when AckTimeout is present. The "as string"
                    // cast turns a DBNull AlertsEmail into null.
                    Name = StDbNullConvert.ToString(x["ServiceName"]),
                    WindowsServiceName = StDbNullConvert.ToString(x["WindowsServiceName"]),
                    Type = (InterfacingTypeEnum)StDbNullConvert.ToInt32(x["InterfacingType"]),
                    AlertsEmail = x["AlertsEmail"] as string,
                    DataTransmissionControls = x["AckTimeout"] == DBNull.Value ? null
                        : new DataTransmissionControls(StDbNullConvert.ToInt32(x["AckTimeout"]), StDbNullConvert.ToInt32(x["RetransmitAttempts"]))
                }).ToList();
        }

        public IEnumerable<ExternalInterface> GetInterfaces()
        {
            // Protocol must equal "VistALink" exactly to set IsVistALink. A null Description or
            // FacilityId becomes null through the "as" casts.
            return StoredProcedure.GetDataTable("dbo.spGetVbecsInterfaces", new SqlParameter[0]).Rows.Cast<DataRow>().Select(x =>
                new ExternalInterface
                {
                    Id = StDbNullConvert.ToGuid(x["InterfaceGuid"]),
                    Name = StDbNullConvert.ToString(x["InterfaceName"]),
                    DisplayName = StDbNullConvert.ToString(x["DisplayName"]),
                    Description = x["Description"] as string,
                    IsVistALink = StDbNullConvert.ToString(x["Protocol"]) == "VistALink",
                    IsRequired = Convert.ToBoolean(x["RequiredIndicator"]),
                    IsActive = Convert.ToBoolean(x["ActiveIndicator"]),
                    EndPoint = end_point(x, "EndPoint"),
                    BrokerEndPoint = end_point(x, "Broker"),
                    Facility = x["FacilityId"] as string,
                    Version = StDbNullConvert.ToRowversion(x["RowVersion"])
                }).ToList();
        }

        /// <summary>
        /// A service without transmission controls sends null for both the timeout and the
        /// attempts. The result is not checked, so no concurrency error is raised here.
        /// </summary>
        public void Update(Service service)
        {
            StoredProcedure.ExecuteNonQuery("dbo.spUpdateVbecsService", new[]
            {
                new SqlParameter("@id", SqlDbType.UniqueIdentifier) { Value = service.Id },
                new SqlParameter("@port", SqlDbType.Int) { Value = service.EndPoint.PortNumber },
                new SqlParameter("@email", SqlDbType.VarChar) { Value = service.AlertsEmail },
                new SqlParameter("@timeout", SqlDbType.Int) { Value = service.DataTransmissionControls?.AckTimeout },
                new SqlParameter("@attempts", SqlDbType.Int) { Value = service.DataTransmissionControls?.RetransmitAttempts }
            });
        }

        public void Update(ExternalInterface externalInterface)
        {
            // Each null end point sends null for its address, port and address type. The address
            // type is sent as its integer value.
            var changed = StoredProcedure.ExecuteNonQuery("dbo.spUpdateVbecsInterface", new[]
            {
                new SqlParameter("@id", SqlDbType.UniqueIdentifier) { Value = externalInterface.Id },
                new SqlParameter("@active", SqlDbType.Bit) { Value = externalInterface.IsActive },
                new SqlParameter("@address", SqlDbType.VarChar) { Value = externalInterface.EndPoint?.Address },
                new SqlParameter("@port", SqlDbType.Int) { Value = externalInterface.EndPoint?.PortNumber },
                new SqlParameter("@addresstype", SqlDbType.Int) { Value = (int?)externalInterface.EndPoint?.AddressType },
                new SqlParameter("@brokeraddress", SqlDbType.VarChar) { Value = externalInterface.BrokerEndPoint?.Address },
                new SqlParameter("@brokerport", SqlDbType.Int) { Value = externalInterface.BrokerEndPoint?.PortNumber },
                new SqlParameter("@brokeraddresstype", SqlDbType.Int) { Value = (int?)externalInterface.BrokerEndPoint?.AddressType },
                new SqlParameter("@facility", SqlDbType.VarChar) { Value = externalInterface.Facility },
                new SqlParameter("@expectedversion", SqlDbType.VarBinary) { Value = externalInterface.Version }
            });
            // A result of zero is reported as DBConcurrencyException naming the interface id; any
            // other count is accepted.
            if (changed == 0)
                throw new DBConcurrencyException($"The interface [{externalInterface.Id}] was changed by another user or no longer exists");
        }

        /// <summary>
        /// Reads the end point whose columns begin with prefix: for example, "Broker" reads
        /// BrokerPort, BrokerAddress and BrokerAddressType. A null port alone decides that there is
        /// no end point, whatever the other two columns hold.
        /// </summary>
        private static VbecsEndPointDto end_point(DataRow row, string prefix)
        {
            return row[prefix + "Port"] == DBNull.Value ? null : new VbecsEndPointDto(StDbNullConvert.ToInt32(row[prefix + "Port"]),
                StDbNullConvert.ToString(row[prefix + "Address"]), (VbecsEndPointAddressTypeEnum)StDbNullConvert.ToInt32(row[prefix + "AddressType"]));
        }
    }
}
