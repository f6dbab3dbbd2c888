namespace TalvaViknostics
{
    partial class TalvaViknosticsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.textBoxLog = new System.Windows.Forms.TextBox();
            this.comPortSelector = new TalviRen.UserControls.ucComPortSelector();
            this.buttonBeginTest = new System.Windows.Forms.Button();
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // textBoxLog
            // 
            this.textBoxLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLog.Location = new System.Drawing.Point(12, 38);
            this.textBoxLog.Multiline = true;
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxLog.Size = new System.Drawing.Size(587, 319);
            this.textBoxLog.TabIndex = 0;
            this.textBoxLog.WordWrap = false;
            // 
            // comPortSelector
            // 
            this.comPortSelector.AutoSize = true;
            this.comPortSelector.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.comPortSelector.BackColor = System.Drawing.Color.Transparent;
            this.comPortSelector.ButtonBackColor = System.Drawing.Color.Transparent;
            this.comPortSelector.ButtonFlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.comPortSelector.Location = new System.Drawing.Point(12, 9);
            this.comPortSelector.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.comPortSelector.Name = "comPortSelector";
            this.comPortSelector.SelectedPort = "COM1";
            this.comPortSelector.Size = new System.Drawing.Size(114, 23);
            this.comPortSelector.TabIndex = 1;
            // 
            // buttonBeginTest
            // 
            this.buttonBeginTest.Location = new System.Drawing.Point(141, 9);
            this.buttonBeginTest.Name = "buttonBeginTest";
            this.buttonBeginTest.Size = new System.Drawing.Size(87, 23);
            this.buttonBeginTest.TabIndex = 2;
            this.buttonBeginTest.Text = "Begin Test";
            this.buttonBeginTest.UseVisualStyleBackColor = true;
            this.buttonBeginTest.Click += new System.EventHandler(this.buttonBeginTest_Click);
            // 
            // timerRefresh
            // 
            this.timerRefresh.Enabled = true;
            this.timerRefresh.Interval = 10;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            // 
            // TalvaViknosticsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(611, 369);
            this.Controls.Add(this.buttonBeginTest);
            this.Controls.Add(this.comPortSelector);
            this.Controls.Add(this.textBoxLog);
            this.Name = "TalvaViknosticsForm";
            this.Text = "SOLVAVO Diagnostics";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxLog;
        private TalviRen.UserControls.ucComPortSelector comPortSelector;
        private System.Windows.Forms.Button buttonBeginTest;
        private System.Windows.Forms.Timer timerRefresh;


    }
}
