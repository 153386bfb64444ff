/*
 * Calls the authentication and data service contracts straight through their service adapters,
 * with no dialogs, to check that sign-on gates access to data. Both adapters come from one
 * container, and the tests rely on a sign-on through the authentication adapter deciding whether
 * later data calls succeed. Failures are read from the returned Response rather than caught.
 */
using System.Linq;
using Unity;
using VBECS.AdminShell;
using VBECS.Common2.Exceptions;
using VBECS.Common2.ServiceContract;
using Xunit;

namespace VBECS.Tests.VistA
{
    public class VistAServiceTests
    {
        private readonly IServiceAdapter<IVistAAuthenticationService> _auth;
        private readonly IServiceAdapter<IVistALinkService> _vista;

        public VistAServiceTests()
        {
            var container = Composition.Compose(Db.Settings);
            _auth = container.Resolve<IServiceAdapter<IVistAAuthenticationService>>();
            _vista = container.Resolve<IServiceAdapter<IVistALinkService>>();
        }

        [Fact]
        public void Signed_on_user_reads_vista_users_and_divisions()
        {
            var signOn = _auth.Execute(s => s.SignOn("KELLER1", "DANA1VERIFY"));
            var users = _vista.Execute(s => s.GetUsers()).Result.ToList();
            var divisions = _vista.Execute(s => s.GetDivisions()).Result.ToList();

            Assert.Equal("110", signOn.Result.User.Duz);
            // The user's division codes are compared in order.
            Assert.Equal(new[] { "589", "589A5" }, users.Single(u => u.Duz == "110").DivisionCodes);
            Assert.Equal("MAPLE GROVE", divisions.Single(d => d.DivisionCode == "589A5").DivisionName);
        }

        [Fact]
        public void Wrong_codes_are_refused_and_vista_data_stays_closed()
        {
            var signOn = _auth.Execute(s => s.SignOn("KELLER1", "WRONG1VERIFY"));
            // A data call after a refused sign-on fails with the same exception type.
            var users = _vista.Execute(s => s.GetUsers());

            Assert.IsType<VistALinkUnauthorizedAccess>(signOn.Response.Exception);
            Assert.IsType<VistALinkUnauthorizedAccess>(users.Response.Exception);
        }

        [Fact]
        public void Expired_verify_code_signs_on_only_after_it_is_changed()
        {
            var expired = _auth.Execute(s => s.SignOn("COOL333", "GUY333VERIFY")).Result;
            // Changing to the same code is refused; only a code different from the current one is
            // accepted and signs the user on.
            var same = _auth.Execute(s => s.ChangeVerifyCode("COOL333", "GUY333VERIFY", "GUY333VERIFY"));
            var changed = _auth.Execute(s => s.ChangeVerifyCode("COOL333", "GUY333VERIFY", "NEW333VERIFY")).Result;

            Assert.True(expired.VerifyCodeExpired);
            Assert.Null(expired.User);
            Assert.True(same.Response.HasException);
            Assert.Equal("333", changed.User.Duz);
            // After the change, the old verify code is refused and the new one signs on as the
            // same user.
            Assert.True(_auth.Execute(s => s.SignOn("COOL333", "GUY333VERIFY")).Response.HasException);
            Assert.Equal("333", _auth.Execute(s => s.SignOn("COOL333", "NEW333VERIFY")).Result.User.Duz);
        }
    }
}
