/*
 * A selector over principal fields that adds a note naming the directory group the list comes
 * from; the selection behavior itself comes from SelectFieldViewModel.
 */
using System;
using System.Collections.Generic;
using VBECS.ClientDomain.ViewModels;
using VBECS.Contract.Interfaces;

namespace VBECS.Module.ConfigureUsers.ViewModels
{
    public class SelectPrincipalViewModel : SelectFieldViewModel<PrincipalField>
    {
        public string UsersAdGroupNote { get; }

        public SelectPrincipalViewModel(IList<PrincipalField> fields, PrincipalField selectedField, string usersAdGroupName,
            Func<PrincipalField, bool> actionCommandExt, string title, string actionName,
            IAppSettingsPresenter appSettingsPresenter = null) : base(fields, selectedField, actionCommandExt, title, actionName, appSettingsPresenter)
        {
            // For example, "Users" gives "Lookup from 'Users' active directory group".
            UsersAdGroupNote = $"Lookup from '{usersAdGroupName}' active directory group";
        }
    }
}
