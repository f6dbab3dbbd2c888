/*
 * Delegate type that compares two list view items by one column index and returns an int.
 */
using System.Windows.Forms;

namespace TalviRen.Gui
{
    public delegate int ListViewColumnComparer(ListViewItem lvi1, ListViewItem lvi2, int columnIndex);
}
