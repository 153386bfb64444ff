/*
 * Wraps a UserStateEnum value as a string field whose text is the enum's description attribute and
 * whose Note is its notes attribute.
 */
using VBECS.Module.ConfigureUsers.Model;
using VBECS.ClientDomain.Extensions;
using VBECS.ClientDomain.Models;

namespace VBECS.Module.ConfigureUsers.ViewModels
{
    public class StateField : StringField<UserStateEnum>
    {
        public StateField(UserStateEnum data) : base(data.DescriptionAttr(), data) { }

        public string Note
        {
            get { return Data.EnumNotesAttr(); }
        }
    }
}
