/*
 * Subclasses the SSO token, passing both constructor arguments to the base unchanged.
 */
using VBECS.Contract.Interfaces;

namespace VBECS.Module.VistALinkConnect.Context
{
	class SSOAuthenticationTokenMock : SSOAuthenticationToken
	{
		public SSOAuthenticationTokenMock(string token, IVistAUserIdentityManager manager) : base(token, manager)
		{
		}

		/// <summary>
		/// Empty override, so expiry notifications do nothing in this subclass.
		/// </summary>
		protected override void on_expired()
		{
		}
	}
}
