namespace fallover
{
    partial class StaticRoute_Form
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
            this.networkIPTextBox = new System.Windows.Forms.MaskedTextBox();
            this.OkButton = new System.Windows.Forms.Button();
            this.gatewayIPTextBox = new System.Windows.Forms.MaskedTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.maskTextBox = new System.Windows.Forms.MaskedTextBox();
            this.networkErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.gatewayErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.maskErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.networkErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gatewayErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maskErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // networkIPTextBox
            // 
            this.networkIPTextBox.Location = new System.Drawing.Point(16, 27);
            this.networkIPTextBox.Name = "networkIPTextBox";
            this.networkIPTextBox.Size = new System.Drawing.Size(175, 20);
            this.networkIPTextBox.TabIndex = 1;
            this.networkIPTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ipTextBox_KeyDown);
            this.networkIPTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ipTextBox_KeyPress);
            // 
            // OkButton
            // 
            this.OkButton.BackColor = System.Drawing.Color.FromArgb(188, 199, 216);
            this.OkButton.Location = new System.Drawing.Point(205, 114);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 4;
            this.OkButton.Text = "ОK";
            this.OkButton.UseVisualStyleBackColor = false;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // gatewayIPTextBox
            // 
            this.gatewayIPTextBox.Location = new System.Drawing.Point(16, 117);
            this.gatewayIPTextBox.Name = "gatewayIPTextBox";
            this.gatewayIPTextBox.Size = new System.Drawing.Size(175, 20);
            this.gatewayIPTextBox.TabIndex = 3;
            this.gatewayIPTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ipTextBox_KeyDown);
            this.gatewayIPTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ipTextBox_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "IP-адрес сети";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 98);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(87, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "IP-адрес шлюза";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(16, 54);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(99, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Маска сети (1..32)";
            // 
            // maskTextBox
            // 
            this.maskTextBox.Location = new System.Drawing.Point(16, 73);
            this.maskTextBox.Mask = "00";
            this.maskTextBox.Name = "maskTextBox";
            this.maskTextBox.Size = new System.Drawing.Size(175, 20);
            this.maskTextBox.TabIndex = 2;
            this.maskTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ipTextBox_KeyDown);
            // 
            // networkErrorProvider
            // 
            this.networkErrorProvider.ContainerControl = this;
            // 
            // gatewayErrorProvider
            // 
            this.gatewayErrorProvider.ContainerControl = this;
            // 
            // maskErrorProvider
            // 
            this.maskErrorProvider.ContainerControl = this;
            // 
            // StaticRoute_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(213, 220, 232);
            this.ClientSize = new System.Drawing.Size(292, 153);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.maskTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.gatewayIPTextBox);
            this.Controls.Add(this.networkIPTextBox);
            this.Controls.Add(this.OkButton);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(300, 180);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 180);
            this.Name = "StaticRoute_Form";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройте параметры маршрута";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.StaticRoute_Form_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.StaticRoute_Form_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.networkErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gatewayErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maskErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MaskedTextBox networkIPTextBox;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.MaskedTextBox gatewayIPTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.MaskedTextBox maskTextBox;
        private System.Windows.Forms.ErrorProvider networkErrorProvider;
        private System.Windows.Forms.ErrorProvider gatewayErrorProvider;
        private System.Windows.Forms.ErrorProvider maskErrorProvider;
    }
}
