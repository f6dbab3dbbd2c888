namespace AltaNix.Controls
{
    partial class ucVirtualEyepiece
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showCrosshairsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showMagnitudesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showFOVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showDrawTimeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showOrientationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showCrosshairsToolStripMenuItem,
            this.showMagnitudesToolStripMenuItem,
            this.showFOVToolStripMenuItem,
            this.showDrawTimeToolStripMenuItem,
            this.showOrientationToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(170, 136);
            // 
            // showCrosshairsToolStripMenuItem
            // 
            this.showCrosshairsToolStripMenuItem.CheckOnClick = true;
            this.showCrosshairsToolStripMenuItem.Name = "showCrosshairsToolStripMenuItem";
            this.showCrosshairsToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.showCrosshairsToolStripMenuItem.Text = "Show crosshairs";
            this.showCrosshairsToolStripMenuItem.Click += new System.EventHandler(this.menuSettingsUpdated_Click);
            // 
            // showMagnitudesToolStripMenuItem
            // 
            this.showMagnitudesToolStripMenuItem.CheckOnClick = true;
            this.showMagnitudesToolStripMenuItem.Name = "showMagnitudesToolStripMenuItem";
            this.showMagnitudesToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.showMagnitudesToolStripMenuItem.Text = "Show magnitudes";
            this.showMagnitudesToolStripMenuItem.Click += new System.EventHandler(this.menuSettingsUpdated_Click);
            // 
            // showFOVToolStripMenuItem
            // 
            this.showFOVToolStripMenuItem.CheckOnClick = true;
            this.showFOVToolStripMenuItem.Name = "showFOVToolStripMenuItem";
            this.showFOVToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.showFOVToolStripMenuItem.Text = "Show FOV";
            this.showFOVToolStripMenuItem.Click += new System.EventHandler(this.menuSettingsUpdated_Click);
            // 
            // showDrawTimeToolStripMenuItem
            // 
            this.showDrawTimeToolStripMenuItem.CheckOnClick = true;
            this.showDrawTimeToolStripMenuItem.Name = "showDrawTimeToolStripMenuItem";
            this.showDrawTimeToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.showDrawTimeToolStripMenuItem.Text = "Show draw time";
            this.showDrawTimeToolStripMenuItem.Click += new System.EventHandler(this.menuSettingsUpdated_Click);
            // 
            // showOrientationToolStripMenuItem
            // 
            this.showOrientationToolStripMenuItem.CheckOnClick = true;
            this.showOrientationToolStripMenuItem.Name = "showOrientationToolStripMenuItem";
            this.showOrientationToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.showOrientationToolStripMenuItem.Text = "Show orientation";
            this.showOrientationToolStripMenuItem.Click += new System.EventHandler(this.menuSettingsUpdated_Click);
            // 
            // ucVirtualEyepiece
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.contextMenuStrip;
            this.Name = "ucVirtualEyepiece";
            this.SizeChanged += new System.EventHandler(this.ucVirtualEyepiece_SizeChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ucVirtualEyepiece_Paint);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem showCrosshairsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showMagnitudesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showFOVToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showDrawTimeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showOrientationToolStripMenuItem;
    }
}
