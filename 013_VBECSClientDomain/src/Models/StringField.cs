namespace VBECS.ClientDomain.Models
{
    /// <summary>
    /// A list entry shown by its name and carrying its value.
    /// </summary>
    public class StringField<T>
    {
        public StringField(string name, T data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }

        public T Data { get; }

        public override string ToString() => Name;
    }
}
