namespace MK500IODevices
{
    partial class Waiting_Form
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
            this.waitFormLabel = new System.Windows.Forms.Label();
            this.waitingProgressBar = new System.Windows.Forms.ProgressBar();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // waitFormLabel
            // 
            this.waitFormLabel.AutoSize = true;
            this.waitFormLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.waitFormLabel.Location = new System.Drawing.Point(10, 10);
            this.waitFormLabel.Name = "waitFormLabel";
            this.waitFormLabel.Size = new System.Drawing.Size(320, 16);
            this.waitFormLabel.TabIndex = 0;
            this.waitFormLabel.Text = "Идет обработка. Пожалуйста, подождите.";
            // 
            // waitingProgressBar
            // 
            this.waitingProgressBar.Location = new System.Drawing.Point(40, 48);
            this.waitingProgressBar.Name = "waitingProgressBar";
            this.waitingProgressBar.Size = new System.Drawing.Size(255, 23);
            this.waitingProgressBar.TabIndex = 1;
            // 
            // Waiting_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightSteelBlue;
            this.ClientSize = new System.Drawing.Size(333, 90);
            this.ControlBox = false;
            this.Controls.Add(this.waitingProgressBar);
            this.Controls.Add(this.waitFormLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Waiting_Form";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label waitFormLabel;
        private System.Windows.Forms.ProgressBar waitingProgressBar;
        private System.Windows.Forms.Timer timer1;




    }
}
