using System.Collections.Generic;
using VBECS.Module.ConfigureUsers.ViewModels;

namespace VBECS.Module.ConfigureUsers.Presenters
{
    /// <summary>
    /// The user list shared by the list page and the user's page (a singleton).
    /// </summary>
    public class UsersPresenter
    {
        public IList<UserListItemViewModel> Users { get; set; }
    }
}
