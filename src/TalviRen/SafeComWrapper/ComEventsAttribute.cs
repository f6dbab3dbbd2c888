using System;

namespace TalviRen.SafeComWrapper
{
    /// <summary>
    /// Names the sink class that receives a COM source interface's events, and that interface's
    /// IID, for an events interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public class ComEventsAttribute : Attribute
    {
        public ComEventsAttribute(Type sinkType, string sourceIid)
        {
            SinkType = sinkType;
            SourceIid = new Guid(sourceIid);
        }

        public Type SinkType { get; private set; }

        public Guid SourceIid { get; private set; }
    }
}
