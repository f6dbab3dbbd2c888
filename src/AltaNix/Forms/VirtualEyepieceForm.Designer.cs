namespace AltaNix.Forms
{
	partial class VirtualEyepieceForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ucVirtualEyepiece = new AltaNix.Controls.ucVirtualEyepiece();
			this.SuspendLayout();
			// 
			// ucVirtualEyepiece
			// 
			this.ucVirtualEyepiece.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.ucVirtualEyepiece.Location = new System.Drawing.Point(12, 12);
			this.ucVirtualEyepiece.Name = "ucVirtualEyepiece";
			this.ucVirtualEyepiece.ShowCrosshairs = false;
			this.ucVirtualEyepiece.ShowDrawTime = false;
			this.ucVirtualEyepiece.ShowFov = false;
			this.ucVirtualEyepiece.ShowMagnitudes = false;
			this.ucVirtualEyepiece.Size = new System.Drawing.Size(260, 237);
			this.ucVirtualEyepiece.TabIndex = 0;
			// 
			// VirtualEyepieceForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 261);
			this.Controls.Add(this.ucVirtualEyepiece);
			this.Name = "VirtualEyepieceForm";
			this.Text = "VirtualEyepieceForm";
			this.ResumeLayout(false);

		}

        #endregion

		private AltaNix.Controls.ucVirtualEyepiece ucVirtualEyepiece;
    }
}
