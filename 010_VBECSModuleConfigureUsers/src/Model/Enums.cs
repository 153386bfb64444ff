/*
 * Defines the list filter choices and the two user states, and each member carries a description
 * and notes in attributes.
 */
using System.ComponentModel;
using VBECS.ClientDomain.Extensions;

namespace VBECS.Module.ConfigureUsers.Model
{
    /// <summary>
    /// Numbering starts at 1, so All is 1, Defined is 2 and Undefined is 3. The default value 0
    /// matches no member.
    /// </summary>
    public enum ListFilterEnum
    {
        [EnumNotes("Selecting this will show all VistA users.")]
        [Description("Shows All VistA users")]
        All = 1,
        [EnumNotes("Selecting this will show only defined VistA users in VBECS.")]
        [Description("Shows Only VistA users Defined in VBECS")]
        Defined,
        [EnumNotes("Selecting this will show only undefined VistA users in VBECS.")]
        [Description("Shows Only VistA users Undefined in VBECS")]
        Undefined
    }
    
    /// <summary>
    /// Only the values 1 and 4 are named, so any other number cast to this type matches no member.
    /// Only Defined carries an action note.
    /// </summary>
    public enum UserStateEnum
    {
        [EnumNotes("Selecting this state will unassociate VistA user from VBECS. Undefined VistA users may be associated again with VBECS.")]
        [Description("VistA user is Undefined in VBECS")]
        Undefined = 1,

        [EnumNotes("Selecting this state will define VistA user in VBECS. Defined users will have access to VBECS.")]
        [ActionNotes("Click here to Undefine")]
        [Description("VistA user is Defined in VBECS")]
        Defined = 4
    }
}
