using System;

namespace TalviRen.SafeComWrapper
{
    /// <summary>
    /// Names the COM ProgID that backs an interop interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public class ComProgIdAttribute : Attribute
    {
        public ComProgIdAttribute(string progId)
        {
            ProgId = progId;
        }

        public string ProgId { get; private set; }
    }
}
