/*
 * Runs a stored callback after a two-second pause, on whichever thread calls RunThread.
 */
using System;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    public class IsBusyHelper
    {
        public IsBusyHelper(System.Action action)
        {
            _action = action;
        }

        public void RunThread()
        {
            System.Threading.Thread.Sleep(2000);
            _action.Invoke();
        }

        readonly System.Action _action;
    }
}
