namespace VBECS.Module.ConfigureUsers.Model
{
    /// <summary>
    /// A role of the divisional access combo.
    /// </summary>
    public class UserRoleModel
    {
        public UserRoleModel(int id, string name, int sortOrder)
        {
            Id = id;
            Name = name;
            SortOrder = sortOrder;
        }

        public int Id { get; }

        public string Name { get; }

        public int SortOrder { get; }
    }
}
