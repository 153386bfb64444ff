using System.Runtime.Serialization;

namespace VBECS.Common2.Message
{
    [DataContract]
    public abstract class DtoBase
    {
    }

    [DataContract]
    public class DtoGeneric<T> : DtoBase
    {
        public DtoGeneric(T value)
        {
            Value = value;
        }

        [DataMember]
        public T Value { get; private set; }
    }

    /// <summary>
    /// The result of a command that returns nothing.
    /// </summary>
    [DataContract]
    public class DtoUnassigned : DtoBase
    {
    }
}
