namespace TalviRen
{
    partial class ucHorizonEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ucHorizonEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucHorizonEditor";
            this.Padding = new System.Windows.Forms.Padding(3, 8, 8, 3);
            this.Size = new System.Drawing.Size(446, 266);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.UcHorizonEditor_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.UcHorizonEditor_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.UcHorizonEditor_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.UcHorizonEditor_MouseUp);
            this.Resize += new System.EventHandler(this.UcHorizonEditor_Resize);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
