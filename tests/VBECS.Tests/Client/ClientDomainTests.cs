/*
 * Tests two client-side behaviours. The window-closing composite command refuses to close while an
 * inner panel of a resolved interface page is busy, and it posts the pending-operations toast when
 * it does. A list filter's Reset goes back to its initial choice and reports that choice to its
 * callback every time, even when nothing changed.
 */
using System.Linq;
using Prism.Events;
using Unity;
using VBECS.AdminShell;
using VBECS.ClientDomain;
using VBECS.ClientDomain.ViewModels;
using VBECS.Contract.Events;
using VBECS.Module.ConfigureInterfaces.ViewModels;
using VBECS.Module.ConfigureUsers.Model;
using Xunit;

namespace VBECS.Tests.Client
{
    public class ClientDomainTests
    {
        [Fact]
        public void ClosingWindow_RefusedWhileAPanelOfAPageIsBusy()
        {
            var container = Composition.Compose(Db.Settings);
            var closing = container.Resolve<WindowClosingCompositeCommand>();
            string toast = null;
            container.Resolve<IEventAggregator>().GetEvent<AddToastMessageEvent>().Subscribe(p => toast = p.ToastMessage.Message);
            var page = container.Resolve<InterfaceViewModel>();
            var facility = new UpdateFacilityViewModel("589", "External Facility", "Assign new facility", null, null, null);
            // The facility field is added by hand, with its last three arguments null, so the page
            // holds one panel whose IsBusy the test toggles.
            page.InnerViewModels.Add(facility);

            facility.IsBusy = true;
            // The refusal also publishes the pending-operations warning, which the subscription
            // above captures.
            Assert.False(closing.CanExecute(null));
            Assert.Equal(renrelio.vbecs.UI.Resources.Resources.Messages.PendingOperationsWarning, toast);
            // Clearing the flag is enough for CanExecute to allow closing again.
            facility.IsBusy = false;
            Assert.True(closing.CanExecute(null));
        }

        [Fact]
        public void ListFilter_ResetSelectsInitialAndAlwaysReports()
        {
            var reported = new System.Collections.Generic.List<ListFilterEnum>();
            // Defined is the initial choice, and reported.Add is the callback that receives each
            // choice.
            var filter = new SelectListItemViewModel<ListFilterEnum>(ListFilterEnum.Defined, reported.Add);
            Assert.Equal("Shows Only VistA users Defined in VBECS", filter.SelectedField.Name);

            filter.SelectedField = filter.Fields.Single(f => f.Data == ListFilterEnum.All);
            filter.Reset();
            filter.Reset();

            Assert.Equal(ListFilterEnum.Defined, filter.SelectedField.Data);
            // One entry comes from the manual pick of All and one from each Reset, so a Reset that
            // changes nothing still reports.
            Assert.Equal(new[] { ListFilterEnum.All, ListFilterEnum.Defined, ListFilterEnum.Defined }, reported);
        }
    }
}
