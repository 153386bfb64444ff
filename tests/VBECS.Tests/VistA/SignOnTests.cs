/*
 * Tests the sign-on flow of the authentication service and the rules of its two dialog view
 * models. A nested subclass overrides the two dialog hooks, so each test queues the entries a user
 * would type, and an empty queue answers null. xUnit builds a new instance for each test, so the
 * container, user context, toast list and queues start empty every time. Toasts the service raises
 * through the event aggregator are collected for assertions.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using Prism.Logging;
using Unity;
using VBECS.AdminShell;
using VBECS.Common2.ClientContext;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Events;
using VBECS.Contract.Models.ToastMessage;
using VBECS.Module.VistALinkConnect.Service;
using VBECS.Module.VistALinkConnect.ViewModels;
using Xunit;

namespace VBECS.Tests.VistA
{
    public class SignOnTests
    {
        // As the Mock and AVOnly services do, replaces the WPF dialogs: the user's entries, then Cancel (null).
        private class SignOnService : VistALinkAuthenticationService
        {
            /// <summary>
            /// Handed out one per access/verify prompt in the order they were queued; when drained,
            /// the prompt gets null.
            /// </summary>
            public readonly Queue<AccessVerifyViewModel> AccessVerify = new Queue<AccessVerifyViewModel>();
            public readonly Queue<ChangeAccessVerifyViewModel> ChangeVerify = new Queue<ChangeAccessVerifyViewModel>();

            public SignOnService(IServiceAdapter<IVistAAuthenticationService> auth, IUserContext user, IUnityContainer container, ILoggerFacade logger,
                IEventAggregator events, IServiceAdapter<IInterfacesService> interfaces) : base(auth, user, container, logger, events, interfaces) { }

            /// <summary>
            /// The server info is ignored; only the queue decides the answer.
            /// </summary>
            protected override AccessVerifyViewModel get_access_verify(VistAServerInfoDto vistAServerInfo) =>
                AccessVerify.Count > 0 ? AccessVerify.Dequeue() : null;

            protected override ChangeAccessVerifyViewModel get_change_verify() => ChangeVerify.Count > 0 ? ChangeVerify.Dequeue() : null;
        }

        private readonly IUserContext _user;
        private readonly List<IToastMessage> _toasts = new List<IToastMessage>();
        private readonly SignOnService _service;

        // The program's own service with its dialogs replaced, made by the container as App makes it.
        public SignOnTests()
        {
            var container = Composition.Compose(Db.Settings);
            // Subscribing before any sign-on means every toast raised during a test lands in the
            // list, which lets the wrong-codes test require exactly one.
            container.Resolve<IEventAggregator>().GetEvent<AddToastMessageEvent>().Subscribe(p => _toasts.Add(p.ToastMessage));
            _user = container.Resolve<IUserContext>();
            // Unity builds the concrete nested type itself, filling the base-class constructor's
            // dependencies from the container.
            _service = container.Resolve<SignOnService>();
        }

        private static AccessVerifyViewModel codes(string access, string verify) => new AccessVerifyViewModel { Access = access, Verify = verify };

        [Fact]
        public void Sign_on_with_codes_puts_the_vista_user_into_the_user_context()
        {
            _service.AccessVerify.Enqueue(codes("KELLER1", "DANA1VERIFY"));

            Assert.True(_service.SignOn());
            Assert.Equal("110", _user.VistAUser.Duz);
        }

        [Fact]
        public void Wrong_codes_warn_and_ask_again_until_cancelled()
        {
            // Only one entry is queued: the wrong codes bring a warning and a second prompt, which
            // gets null, so SignOn ends false with one toast and no user.
            _service.AccessVerify.Enqueue(codes("KELLER1", "WRONG1VERIFY"));

            Assert.False(_service.SignOn());
            Assert.IsType<VistAWarningToastMessage>(Assert.Single(_toasts));
            Assert.Null(_user.VistAUser);
        }

        [Fact]
        public void Expired_verify_code_is_changed_before_sign_on()
        {
            _service.AccessVerify.Enqueue(codes("COOL333", "GUY333VERIFY"));
            // Consumed by the change-verify prompt that the service shows after the first sign-on
            // reports an expired verify code.
            _service.ChangeVerify.Enqueue(new ChangeAccessVerifyViewModel { CurrentVerify = "GUY333VERIFY", NewVerify = "NEW333VERIFY", ConfirmNewVerify = "NEW333VERIFY" });

            Assert.True(_service.SignOn());
            Assert.Equal("333", _user.VistAUser.Duz);
        }

        [Fact]
        public void Access_verify_rules_report_one_message_per_code()
        {
            // An empty Access and a Verify containing ':' each yield exactly one message.
            var vm = codes("", "abc:123");
            Assert.Equal(new[] { "Access Code is required." }, vm.GetErrors("Access").Cast<string>());
            Assert.Equal(new[] { "The code contains a character that is not allowed (; ^ :)." }, vm.GetErrors("Verify").Cast<string>());

            // Errors are checked again when a property is set: the required message is replaced by
            // the length message, so the model stays invalid.
            vm.Access = "abc";
            Assert.Equal(new[] { "The code must be at least 6 characters long." }, vm.GetErrors("Access").Cast<string>());
            Assert.False(vm.IsDirtyAndValid);
        }

        [Fact]
        public void Change_verify_rules_refuse_the_current_code_and_a_mismatched_confirmation()
        {
            // NewVerify equals CurrentVerify and differs from the confirmation, so both fields
            // carry an error.
            var vm = new ChangeAccessVerifyViewModel { CurrentVerify = "OLD123", NewVerify = "OLD123", ConfirmNewVerify = "NEW123" };
            Assert.Equal(new[] { "New Verify Code can't be the same as the current Verify Code." }, vm.GetErrors("NewVerify").Cast<string>());
            Assert.Equal(new[] { "New Verify Code and Confirm New Verify Code do not match." }, vm.GetErrors("ConfirmNewVerify").Cast<string>());

            // Now NewVerify differs from the current code and matches the confirmation, which
            // clears both errors at once.
            vm.NewVerify = "NEW123";
            Assert.True(vm.IsDirtyAndValid);
        }
    }
}
