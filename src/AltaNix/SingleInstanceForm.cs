using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AltaNix
{
	/// <summary>
	/// A form of which one window of each type is open at a time: showing it again, or showing
	/// another instance of the same type, brings the open window forward instead.
	/// </summary>
	public class SingleInstanceForm : Form
	{
		private static readonly Dictionary<Type, SingleInstanceForm> OpenInstances = new Dictionary<Type, SingleInstanceForm>();

		public new void Show()
		{
			SingleInstanceForm open;
			if (OpenInstances.TryGetValue(GetType(), out open) && open != this && !open.IsDisposed)
			{
				open.BringForward();
				Dispose();
				return;
			}
			OpenInstances[GetType()] = this;
			base.Show();
			BringForward();
		}

		private void BringForward()
		{
			if (WindowState == FormWindowState.Minimized)
			{
				WindowState = FormWindowState.Normal;
			}
			BringToFront();
			Activate();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			SingleInstanceForm open;
			if (OpenInstances.TryGetValue(GetType(), out open) && open == this)
			{
				OpenInstances.Remove(GetType());
			}
			base.OnFormClosed(e);
		}
	}
}
