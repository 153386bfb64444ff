/*
 * Collects one DivisionalAccessItemViewModel per division role of a user and saves the changed
 * ones through a delegate supplied by the caller. The constructor finds each role's division by
 * DivisionCode, ignoring case, and its role by Id; Single throws when none or several match. Item
 * IsDirty changes roll up into this view model's IsDirty. A successful save accepts every item,
 * and a failed one leaves them dirty.
 */
using Microsoft.Practices.ObjectBuilder2;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.Dto.User;
using VBECS.Contract.Interfaces;
using VBECS.Module.ConfigureUsers.Model;

namespace VBECS.Module.ConfigureUsers.ViewModels
{
    public class DivisionalAccessViewModel : UpdateControlViewModel
    {
        private readonly Func<IList<UserDivisionRole>, bool> _actionCommandExt;

        public DelegateCommand ActionCommand { get; }

        public DivisionalAccessViewModel(IEnumerable<UserRoleDto> userRoles, IEnumerable<UserDivisionRole> divisionRoles,
            IDivisionsPresenter divisionsPresenter, Func<IList<UserDivisionRole>, bool> actionCommandExt, IEventAggregator eventAggregator, IRegionManager regionManager, IAppSettingsPresenter appSettingsPresenter = null) : base(appSettingsPresenter)
        {
            _actionCommandExt = actionCommandExt;
            ActionCommand = new DelegateCommand(on_action_command);

            // .Result inside the projection blocks the constructor until the divisions arrive;
            // every row reads the same task.
            var divisions = divisionsPresenter.GetDivisionsAsync();
            // All rows share this one list of role models, each built with its Id cast to int.
            var roleModels = userRoles.Select(r => new UserRoleModel((int)r.Id, r.Name, r.SortOrder)).ToList();

            DivisionRoles = divisionRoles.Select(
                dr =>
                    new DivisionalAccessItemViewModel(
                    divisions.Result.Single(d => string.Equals(d.DivisionCode, dr.DivisionCode, StringComparison.InvariantCultureIgnoreCase)),
                        roleModels,
                        roleModels.Single(x => x.Id == (int)dr.RoleId),
                        eventAggregator,
                        regionManager
                        )).ToList();

            DivisionRoles.ForEach(d => { d.PropertyChanged += on_division_role_property_changed; });
        }

        private void on_action_command()
        {
            IsBusy = true;
            Task.Run(() =>
            {
                // Only dirty rows are sent, each mapped to a UserDivisionRole with the selected
                // role Id cast back to UserRoleTypeEnum and the division's VbecsId, code and name.
                if (
                    _actionCommandExt(
                        DivisionRoles.Where(dr => dr.IsDirty)
                            .Select(
                                y =>
                                    new UserDivisionRole((UserRoleTypeEnum) y.SelectedRole.Id, y.Division.VbecsId, y.Division.DivisionCode,
                                        y.Division.DivisionName)).ToList()))
                {
                    // Runs only when the delegate returns true; otherwise the rows keep their
                    // changes and stay dirty.
                    DivisionRoles.ForEach(x => x.Accept());
                    IsDirty = false;
                }

                IsBusy = false;
            });
        }
        public IEnumerable<DivisionalAccessItemViewModel> DivisionRoles { get; }

        public override void Reset()
        {
            DivisionRoles.ForEach(x => x.Reset());
        }

        private void on_division_role_property_changed(object sender, PropertyChangedEventArgs args)
        {
            // nameof(IsDirty) is "IsDirty", the same name the items raise, so any item change
            // recomputes the total.
            if (args.PropertyName == nameof(IsDirty))
                IsDirty = DivisionRoles.Any(x => x.IsDirty);
        }
    }
}
