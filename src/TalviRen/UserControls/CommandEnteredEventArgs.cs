using System;

namespace TalviRen.UserControls
{
    /// <summary>
    /// Event data for CommandEntered.
    /// </summary>
    public class CommandEnteredEventArgs : EventArgs
    {
    }
}
