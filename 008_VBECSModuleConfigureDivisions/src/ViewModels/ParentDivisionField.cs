/*
 * A StringField over an admin division DTO that adds no members, so the division is listed by the
 * name given.
 */
using VBECS.ClientDomain.Models;
using VBECS.Common2.Dto.Divisions;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    public class ParentDivisionField : StringField<AdminDivisionDto>
    {
        public ParentDivisionField(string name, AdminDivisionDto data) : base(name, data)
        {
        }
    }
}
