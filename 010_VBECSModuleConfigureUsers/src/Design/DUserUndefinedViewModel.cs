/*
 * Presents a fixed VistA user, DUZ 333, who has no VBECS definition, with a single inner panel
 * that offers to define that user by mapping it to one of four Windows accounts. The constructor
 * builds the name and a three-line description, then adds the define panel to InnerViewModels.
 * That collection is initialised at its declaration, so the Add call has a collection to work on.
 * The dirty, busy and refreshing flags are never set here and stay false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Mvvm;
using VBECS.ClientDomain.Interfaces;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.ClientContext;
using VBECS.Common2.Dto.ClientContext;
using VBECS.Common2.Dto.VistALink;
using VBECS.Module.ConfigureUsers.Validators;
using VBECS.Module.ConfigureUsers.ViewModels;

namespace VBECS.Module.ConfigureUsers.Design
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class DUserUndefinedViewModel : BindableBase
    {
        /// <summary>
        /// Holds the panels shown for the user. Replacing the whole collection raises property
        /// change notification, while adding to it relies on the collection's own change
        /// notifications.
        /// </summary>
        public ObservableCollection<IUpdateControlViewModel> InnerViewModels
        {
            get => _innerViewModels;
            set => SetProperty(ref _innerViewModels, value);
        } 
        private ObservableCollection<IUpdateControlViewModel> _innerViewModels = new ObservableCollection<IUpdateControlViewModel>();

        private string _name;
        private string _description;
        private bool _isDirty;
        private bool _isBusy;
        private bool _isRefreshing;

        public DUserUndefinedViewModel()
        {
            Name = "Cool Guy";
            // Each line is joined with Environment.NewLine, giving three lines: the DUZ, a note
            // that the user is not defined, and the request to map a Windows login.
            Description = $"VistA User DUZ: {333}";
            Description += Environment.NewLine + "Current VistA user is not defined in VBECS";
            Description += Environment.NewLine + "Please provide mapping to Windows Login to define user in VBECS";

            var availableWindowsUsers = new List<PrincipalDto> {
                new PrincipalDto("VBECS User1", new[] {default(UserRoles)}, @"DNS   user1", "second1", "given1", "user1@DNS   ", "Contractor" ),
                new PrincipalDto("VBECS User2", new[] {default(UserRoles), UserRoles.Pathologist}, @"DNS   user2", "second2", "given2", "user2@DNS   ", "Contractor" ),
                new PrincipalDto("VBECS User3", new[] {default(UserRoles)}, @"DNS   user3", "second3", "given3", "user3@DNS   ", "Contractor" ),
                new PrincipalDto("VBECS User4", new[] {default(UserRoles)}, @"DNS   user4", "second4", "given4", "user4@DNS   ", "Contractor" ),
            }.ToList();

            // The VistA user here carries a list of two codes in addition to DUZ, name and
            // initials. The three-argument callback returns true whatever it is given.
            InnerViewModels.Add(
                new DefineVbecsUserViewModel(
                    availableWindowsUsers, 
                    new VistaUserDto("333", "Cool,Guy", "CG", new List<string>{"508", "508AR"} ),
                    "userADGroupName",
                    (dto, email, initials) => true, 
                    "VBECS User",
                    "Define new VBECS User"));
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public bool IsDirty
        {
            get => _isDirty;
            set => SetProperty(ref _isDirty, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
            
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }
    }
}
