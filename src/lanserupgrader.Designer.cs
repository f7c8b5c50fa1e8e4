namespace Uppgrade_Tool
{
    partial class VelsavoUppgrader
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
            this.comboComPorts = new System.Windows.Forms.ComboBox();
            this.label31 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.myTimer2 = new System.Windows.Forms.Timer(this.components);
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblConsoleInfo = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblLicense = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // comboComPorts
            // 
            this.comboComPorts.FormattingEnabled = true;
            this.comboComPorts.Location = new System.Drawing.Point(192, 29);
            this.comboComPorts.Name = "comboComPorts";
            this.comboComPorts.Size = new System.Drawing.Size(121, 21);
            this.comboComPorts.TabIndex = 62;
            this.comboComPorts.SelectedIndexChanged += new System.EventHandler(this.comboComPorts_SelectedIndexChanged);
            this.comboComPorts.MouseDown += new System.Windows.Forms.MouseEventHandler(this.comboComPorts_MouseDown);
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(35, 37);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(67, 13);
            this.label31.TabIndex = 63;
            this.label31.Text = "USB dongle ";
            this.label31.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(336, 27);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(93, 23);
            this.button1.TabIndex = 64;
            this.button1.Text = "Connect";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // myTimer2
            // 
            this.myTimer2.Enabled = true;
            this.myTimer2.Tick += new System.EventHandler(this.myTimer2_Tick);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(114, 120);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(0, 13);
            this.lblStatus.TabIndex = 65;
            // 
            // lblConsoleInfo
            // 
            this.lblConsoleInfo.AutoSize = true;
            this.lblConsoleInfo.Location = new System.Drawing.Point(114, 193);
            this.lblConsoleInfo.MaximumSize = new System.Drawing.Size(400, 0);
            this.lblConsoleInfo.Name = "lblConsoleInfo";
            this.lblConsoleInfo.Size = new System.Drawing.Size(0, 13);
            this.lblConsoleInfo.TabIndex = 66;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(467, 32);
            this.label2.MaximumSize = new System.Drawing.Size(200, 200);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(196, 52);
            this.label2.TabIndex = 68;
            this.label2.Text = "Connect the USB dongle to the PC and select the com port in the dropdown. The press connect to start uppgrade. The uppgrade takes about 30 seconds.";
            // 
            // lblLicense
            // 
            this.lblLicense.AutoSize = true;
            this.lblLicense.Location = new System.Drawing.Point(107, 497);
            this.lblLicense.MaximumSize = new System.Drawing.Size(300, 0);
            this.lblLicense.Name = "lblLicense";
            this.lblLicense.Size = new System.Drawing.Size(0, 13);
            this.lblLicense.TabIndex = 69;
            // 
            // VelsavoUppgrader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(999, 667);
            this.Controls.Add(this.lblLicense);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblConsoleInfo);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label31);
            this.Controls.Add(this.comboComPorts);
            this.Name = "VelsavoUpgrader";
            this.Text = "Velsavo LAN-WMBUS-D1-TC upgrader for 7,3 and newer";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ComboBox comboComPorts;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Button button1;
        public System.Windows.Forms.Timer myTimer2;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblConsoleInfo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblLicense;
    }
}
