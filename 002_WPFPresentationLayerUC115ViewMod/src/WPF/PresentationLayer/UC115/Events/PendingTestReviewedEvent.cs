using System.Collections.Generic;
using renrelio.vbecs.BOL;

namespace WPF.PresentationLayer.UC115.Events
{
    /// <summary>
    /// Sent after pending tests were accepted or rejected.
    /// </summary>
    public class PendingTestReviewedEvent
    {
        public PendingTestReviewedEvent(IEnumerable<IPendingTestModel> pendingTestList, bool unused = false)
        {
            PendingTestList = pendingTestList;
        }

        public IEnumerable<IPendingTestModel> PendingTestList { get; private set; }
    }
}
