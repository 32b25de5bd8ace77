namespace fallover
{
    partial class IPAddress_Form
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
            this.OkButton = new System.Windows.Forms.Button();
            this.ipTextBox = new System.Windows.Forms.MaskedTextBox();
            this.ipErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.contextsideMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ipErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // OkButton
            // 
            this.OkButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(199)))), ((int)(((byte)(216)))));
            this.OkButton.Location = new System.Drawing.Point(205, 18);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 1;
            this.OkButton.Text = "ОK";
            this.OkButton.UseVisualStyleBackColor = false;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // ipTextBox
            // 
            this.ipTextBox.Location = new System.Drawing.Point(12, 19);
            this.ipTextBox.Name = "ipTextBox";
            this.ipTextBox.Size = new System.Drawing.Size(175, 20);
            this.ipTextBox.TabIndex = 0;
            this.ipTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ipTextBox_KeyDown);
            this.ipTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ipTextBox_KeyPress);
            // 
            // ipErrorProvider
            // 
            this.ipErrorProvider.BlinkRate = 500;
            this.ipErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.AlwaysBlink;
            this.ipErrorProvider.ContainerControl = this;
            // 
            // contextsideMenu
            // 
            this.contextsideMenu.Name = "contextsideMenu";
            this.contextsideMenu.Size = new System.Drawing.Size(61, 4);
            // 
            // IPAddress_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(220)))), ((int)(((byte)(232)))));
            this.ClientSize = new System.Drawing.Size(292, 59);
            this.Controls.Add(this.ipTextBox);
            this.Controls.Add(this.OkButton);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(300, 86);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 86);
            this.Name = "IPAddress_Form";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Введите IP-адрес";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.IPAddress_Form_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ipErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.MaskedTextBox ipTextBox;
        private System.Windows.Forms.ErrorProvider ipErrorProvider;
        private System.Windows.Forms.ContextMenuStrip contextsideMenu;
    }
}
