/*
 * Delegate signature that takes a command prefix string and a WinForms TextBox passed as
 * valueTextBox.
 */
using System.Windows.Forms;

namespace TalviRen.UserControls
{
    public delegate void GetterSetterEventHandler(string commandPrefix, TextBox valueTextBox);
}
