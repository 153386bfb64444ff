using System;
using System.Threading;
using VBECS.ClientDomain.Interfaces;
using Xunit;

namespace VBECS.Tests
{
    /// <summary>
    /// Runs a field's action, which saves off the UI thread, and waits until the field is no longer busy.
    /// </summary>
    public static class Fields
    {
        public static void Save(IUpdateControlViewModel field, Action action)
        {
            action();
            Assert.True(SpinWait.SpinUntil(() => !field.IsBusy, 10000));
        }
    }
}
