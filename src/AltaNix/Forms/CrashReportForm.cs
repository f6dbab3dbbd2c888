/*
 * Shows an exception's full text in a read-only box. The caller reads DialogResult, which is Abort
 * after Exit program and OK after Continue running. Setting CanContinueRunning to false hides the
 * continue button.
 */
using System;
using System.Windows.Forms;

namespace AltaNix.Forms
{
	public partial class CrashReportForm : Form
	{
		private bool _canContinueRunning = true;

		public bool CanContinueRunning
		{
			// Kept in a field as well, because the continue button's Visible reads false until
			// the dialog is shown.
			get { return _canContinueRunning; }
			set { _canContinueRunning = value; buttonContinueRunning.Visible = value; }
		}
		public CrashReportForm(Exception ex)
		{
			InitializeComponent();
			textBoxErrorReport.Text = ex.ToString();
		}

		private void ButtonExitProgram_Click(object sender, EventArgs e)
		{
			// Abort tells the caller to end the program; Close after setting it ends a modal
			// ShowDialog with that result.
			DialogResult = DialogResult.Abort;
			Close();
		}

		private void ButtonCopyToClipboard_Click(object sender, EventArgs e)
		{
			textBoxErrorReport.SelectAll();
			textBoxErrorReport.Copy();
		}

		private void ButtonReportError_Click(object sender, EventArgs e)
		{
			MessageBox.Show("Not yet implemented");
		}

		private void buttonContinueRunning_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
