/*
 * Loads divisions through two chained service calls and shows those still open for orders mapping.
 * The VistALink division list is passed to the divisions service, whose admin records are kept in
 * _divisionsModel and then filtered by reload on the UI thread. IsBusy is set before the first
 * call and cleared either by reload or when a response reports an exception.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VBECS.Common2.ServiceContract;
using VBECS.Common2.Dto.VistALink;
using VBECS.Contract.Extensions;
using VBECS.Common2.Dto.Divisions;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    public class MapNewDivisionsViewModel : BindableBase
    {
        public DelegateCommand SelectDivisionsCommand { get; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public string WindowCaption { get; set; } = "Select divisions for orders mapping";

        public MapNewDivisionsViewModel(IServiceAdapter<IDivisionsService> divisionsService, IServiceAdapter<IVistALinkService> vistALinkService)
        {
            _divisionsService = divisionsService;
            _vistALinkService = vistALinkService;
            // can_select always returns true, so the command is never disabled.
            SelectDivisionsCommand = new DelegateCommand(on_select_command, can_select);
            IsBusy = true;

            // Loads in two stages: VistALink divisions first, then the division service resolves
            // them for admin use. IsBusy stays true until reload runs or a call fails.
            _vistALinkService.ExecuteAsync(s => s.GetDivisions())
                .ContinueWith(t =>
                {
                    // The adapter has shown a reported exception; the chain ends and IsBusy is cleared.
                    // NotOnFaulted skips the continuation when the task itself faults.
                    if (t.Result.Response.HasException) { IsBusy = false; return; }
                    // The first call's payload, t.Result.Result, is turned into a list and sent as
                    // the input of the admin lookup.
                    _divisionsService.ExecuteAsync(s2 => s2.GetDivisionsForAdmin(t.Result.Result.ToList()))
                        .ContinueWith(t2 =>
                        {
                            if (t2.Result.Response.HasException) { IsBusy = false; return; }
                            // This is stored before reload is dispatched, because reload reads
                            // this field and not the task result.
                            _divisionsModel = t2.Result.Result.ToList();
                            // Continuations can run on a worker thread. Dispatcher.Invoke runs
                            // reload on the UI thread, where the bound Divisions collection is
                            // replaced.
                            Application.Current.Dispatcher.Invoke(reload);
                        }, TaskContinuationOptions.NotOnFaulted);
                }, TaskContinuationOptions.NotOnFaulted);
        }

        private void reload()
        {
            // Keeps divisions with no MappedTo value that either have no attributes or are marked
            // not active. For example, a record with null attributes is kept, a record with any
            // MappedTo value is excluded, and a record with null MappedTo but IsActive true is
            // excluded too. When DivisionAtributes is null, the null-conditional makes HasValue
            // false.
            var query = _divisionsModel.Where(x => !(x.DivisionAtributes?.MappedTo).HasValue && (x.DivisionAtributes == null || !x.DivisionAtributes.VbecsDivisionFields.IsActive));

            var divisions = query.Select(x => new DivisionListItemViewModel(x.DivisionCode, x.DivisionName));
            Divisions = divisions.ToReadOnlyObservableCollection();
            // IsBusy is cleared only after Divisions is replaced, so the busy state covers the
            // whole load.
            IsBusy = false;
        }

        public ReadOnlyObservableCollection<DivisionListItemViewModel> Divisions
        {
            get { return _divisions; }
            set { SetProperty(ref _divisions, value); }
        }

        private void on_select_command()
        {
            DialogResult = true;
            IsBusy = false;
        }

        private bool can_select()
        {
            return true;
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set { SetProperty(ref _dialogResult, value); }
        }

        public string Access
        {
            get { return _access; }
            set { SetProperty(ref _access, value); }
        }

        public string Verify
        {
            get { return _verify; }
            set { SetProperty(ref _verify, value); }
        }

        private readonly IServiceAdapter<IDivisionsService> _divisionsService;
        private readonly IServiceAdapter<IVistALinkService> _vistALinkService;
        private IList<AdminDivisionDto> _divisionsModel;
        private bool _isBusy;
        private ReadOnlyObservableCollection<DivisionListItemViewModel> _divisions;
        private bool? _dialogResult;
        private string _access;
        private string _verify;
    }
}
