/*
 * Builds the form that links a VistA user to a Windows account, using a principal selector, an
 * initials field and an email field. The constructor pre-fills the form from the VistA user and a
 * best-guess principal match. When the action runs, the chosen values are passed to a delegate
 * supplied by the caller. Changes in any of the three child view models go through one handler,
 * which copies the selected principal's email and recomputes IsDirty and IsDirtyAndValid. Reset is
 * handed on to the three children.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.Dto.ClientContext;
using VBECS.Common2.Dto.VistALink;
using VBECS.Contract.Interfaces;
using VBECS.Contract.Events;
using VBECS.Contract.Models.ToastMessage;
using VBECS.Module.ConfigureUsers.Resources;
using Prism.Events;

namespace VBECS.Module.ConfigureUsers.ViewModels
{
    public class DefineVbecsUserViewModel : UpdateControlViewModel
    {
        /// <summary>
        /// Receives the selected principal's data, the email and the initials, in that order; its
        /// bool result is not used here.
        /// </summary>
        private readonly Func<PrincipalDto, string, string, bool> _actionCommandExt;
        private bool _isDirtyAndValid;

        public DelegateCommand ActionCommand { get; }

        public DefineVbecsUserViewModel(IEnumerable<PrincipalDto> userPrincipals, VistaUserDto vistaUser, string usersAdGroupName, 
            Func<PrincipalDto, string, string, bool> actionCommandExt, string title, string actionName, IEventAggregator eventAggregator = null, IAppSettingsPresenter appSettingsPresenter = null)
            : base(appSettingsPresenter)
        {
            _actionCommandExt = actionCommandExt;
            Title = title;
            ActionName = actionName;
            ActionCommand = new DelegateCommand(on_action_command);

            var fields = userPrincipals.Select(x => new PrincipalField(x.Name, x)).ToList();

            string secondName;
            string firstName = null;

            // The name is read as surname, comma, given name: "SMITH,JOHN" gives secondName
            // "SMITH" and firstName "JOHN". With "A,B,C" only "B" becomes the given name. With no
            // comma, firstName stays null, so the given-name preference below can only hit a field
            // whose GivenName is null.
            if (vistaUser.Name.IndexOf(',') == -1)
                secondName = vistaUser.Name;
            else
            {
                secondName = vistaUser.Name.Split(',')[0];
                firstName = vistaUser.Name.Split(',')[1];
            }

            PrincipalField foundUser = null;

            // Surname matching ignores case, and fields with a null SecondName never match.
            var found = fields.Where(u => u.SecondName?.Equals(secondName, StringComparison.InvariantCultureIgnoreCase) ?? false).ToList();

            if (found.Any())
            {
                var options = fields.Where(u => u.SecondName?.Equals(secondName, StringComparison.InvariantCultureIgnoreCase) ?? false);

                // Several surname matches prefer the one whose GivenName equals firstName exactly.
                // Otherwise the first surname match is taken, in the order userPrincipals
                // supplied.
                if (found.Count() > 1 && found.FirstOrDefault(u => u.GivenName == firstName) != null)
                    foundUser = options.First(u => u.GivenName == firstName);
                else
                    foundUser = options.First();
            }

            SelectWindowsUserVm = new SelectPrincipalViewModel(fields, null, usersAdGroupName, null, "Windows User:", null, appSettingsPresenter);
            InitialsVm = new UpdateInitialsViewModel(null, "Initials:", string.Empty, null, null, appSettingsPresenter);
            EmailVm = new UpdateEmailViewModel(null, "Email:", null, null, appSettingsPresenter);

            // Subscribing before the pre-fill below means those assignments already run
            // on_property_changed, which also sets EmailVm from the selected principal.
            SelectWindowsUserVm.PropertyChanged += on_property_changed;
            InitialsVm.PropertyChanged += on_property_changed;
            EmailVm.PropertyChanged += on_property_changed;

            InitialsVm.Data = vistaUser.Initials;
            if (foundUser != null)
            {
                SelectWindowsUserVm.SelectedField = foundUser;
                // The children are marked dirty so the rule in on_property_changed judges them by
                // their own IsDirtyAndValid.
                SelectWindowsUserVm.IsDirty = true;
                EmailVm.Data = foundUser.Email;
                EmailVm.IsDirty = true;
            }
            
            // Whatever the pre-fill raised, the form itself starts out not dirty.
            IsDirty = false;
            // The starting validity uses the children's HasErrors and a non-null selection, not
            // the dirty-based rule applied after later edits.
            IsDirtyAndValid = !InitialsVm.HasErrors && !EmailVm.HasErrors && SelectWindowsUserVm.SelectedField != null;

            // The warning is only published when an event aggregator was passed in.
            if (string.IsNullOrEmpty(InitialsVm.Data))
            {
                eventAggregator?.GetEvent<AddToastMessageEvent>()
                    .Publish(new AddToastMessageEventPayload(new WarningToastMessage(Guid.NewGuid(), "Warning",
                        Messages.SelectedVistAUserDoesntHaveInitialsAssigned, 5000, false), false));
            }
        }

        private void on_action_command()
        {
            // IsBusy is set on the calling thread and cleared from the background task once the
            // delegate returns. The delegate reads SelectedField.Data, so it relies on a
            // selection, which IsDirtyAndValid demands.
            IsBusy = true;

            Task.Run(() =>
            {
                _actionCommandExt.Invoke(SelectWindowsUserVm.SelectedField.Data, EmailVm.Data, InitialsVm.Data);

                IsBusy = false;
            });
        }

        private void on_property_changed(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Picking a principal replaces the email with that principal's Email, or an empty
            // string when the selection is cleared, so a typed email is overwritten on
            // reselection.
            if (sender is SelectPrincipalViewModel && propertyChangedEventArgs.PropertyName == nameof(SelectWindowsUserVm.SelectedField))
            {
                var selectedField = ((SelectPrincipalViewModel) sender).SelectedField;
                EmailVm.Data = selectedField == null ? string.Empty : selectedField.Email;
            }

            IsDirty = SelectWindowsUserVm.IsDirty || InitialsVm.IsDirty || EmailVm.IsDirty;
            // A selection is required, while initials and email block validity only when dirty.
            // For example, an untouched email with errors still leaves the form valid.
            IsDirtyAndValid = SelectWindowsUserVm.SelectedField != null;
            IsDirtyAndValid = IsDirtyAndValid && (!InitialsVm.IsDirty || (InitialsVm.IsDirty && InitialsVm.IsDirtyAndValid));
            IsDirtyAndValid = IsDirtyAndValid && (!EmailVm.IsDirty || (EmailVm.IsDirty && EmailVm.IsDirtyAndValid));
        }

        public bool IsDirtyAndValid
        {
            get { return _isDirtyAndValid; }
            set { SetProperty(ref _isDirtyAndValid, value); }
        }

        public SelectPrincipalViewModel SelectWindowsUserVm { get; }

        public UpdateInitialsViewModel InitialsVm { get; }

        public UpdateEmailViewModel EmailVm { get; }

        public override void Reset()
        {
            SelectWindowsUserVm.Reset();
            InitialsVm.Reset();
            EmailVm.Reset();
        }

        public string Title { get; }

        public string ActionName { get; }
    }
}
