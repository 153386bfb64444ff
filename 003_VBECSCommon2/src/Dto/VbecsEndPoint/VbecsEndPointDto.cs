/*
 * Carries a network end point (port, address and address type) between client and service. It
 * implements the shared IVbecsEndPoint contract, so the same value serves wherever that contract
 * is expected.
 */
using System.Runtime.Serialization;
using VBECS.Common2.Message;
using VBECS.Shared.Contracts;

namespace VBECS.Common2.Dto.VbecsEndPoint
{
    [DataContract]
    public class VbecsEndPointDto : DtoBase, IVbecsEndPoint
    {
        public VbecsEndPointDto(int portNumber, string host, VbecsEndPointAddressTypeEnum addressType)
        {
            PortNumber = portNumber;
            // The host argument is stored as Address.
            Address = host;
            AddressType = addressType;
        }

        [DataMember]
        public int PortNumber { get; private set; }

        [DataMember]
        public string Address { get; private set; }

        [DataMember]
        public VbecsEndPointAddressTypeEnum AddressType { get; private set; }
    }
}
