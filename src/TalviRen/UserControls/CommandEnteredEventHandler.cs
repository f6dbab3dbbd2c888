/*
 * Delegate signature for handlers that take a sender and CommandEnteredEventArgs.
 */
namespace TalviRen.UserControls
{
    public delegate void CommandEnteredEventHandler(object sender, CommandEnteredEventArgs e);
}
