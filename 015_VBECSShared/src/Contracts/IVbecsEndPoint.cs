namespace VBECS.Shared.Contracts
{
    public enum VbecsEndPointAddressTypeEnum
    {
        IPV4,
        IPV6,
        HostName
    }

    /// <summary>
    /// A network end point of an interface or a service.
    /// </summary>
    public interface IVbecsEndPoint
    {
        int PortNumber { get; }

        string Address { get; }

        VbecsEndPointAddressTypeEnum AddressType { get; }
    }
}
