/*
 * The state an editing panel reports to its page: dirty, busy, and a reset.
 */
using System.ComponentModel;

namespace VBECS.ClientDomain.Interfaces
{
    public interface IUpdateControlViewModel : INotifyPropertyChanged
    {
        bool IsDirty { get; }

        bool IsBusy { get; }

        void Reset();
    }
}
