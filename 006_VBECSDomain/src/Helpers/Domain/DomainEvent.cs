/*
 * Base for domain events that records the local creation time and starts an empty Args dictionary
 * for subclasses to fill. Type is the runtime class name, so a subclass SampleEvent reports
 * "SampleEvent".
 */
using System;
using System.Collections.Generic;

namespace VBECS.Domain.Helpers.Domain
{
    public abstract class DomainEvent
    {
        public string Type
        {
            get { return GetType().Name; }
        }

        public DateTime Created { get; private set; }
        public Dictionary<string, object> Args { get; private set; }

        public string CorrelationID { get; set; }

        public abstract void Flatten();

        public DomainEvent()
        {
            Created = DateTime.Now;
            Args = new Dictionary<string, object>();
        }
    }
}
