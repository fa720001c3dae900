namespace BelroLio.UI
{
    partial class JobForm
    {
        private void InitializeComponent()
        {
            lblJobName = new System.Windows.Forms.Label();
            txtJobName = new System.Windows.Forms.TextBox();
            lblServer = new System.Windows.Forms.Label();
            txtServer = new System.Windows.Forms.TextBox();
            lblPath = new System.Windows.Forms.Label();
            txtPath = new System.Windows.Forms.TextBox();
            lblFileInclusions = new System.Windows.Forms.Label();
            txtFileInclusions = new System.Windows.Forms.TextBox();
            lblPatterns = new System.Windows.Forms.Label();
            clbPatterns = new System.Windows.Forms.CheckedListBox();
            lblShareFolder = new System.Windows.Forms.Label();
            txtShareFolder = new System.Windows.Forms.TextBox();
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // lblJobName
            // 
            lblJobName.AutoSize = true;
            lblJobName.Location = new System.Drawing.Point(12, 15);
            lblJobName.Name = "lblJobName";
            lblJobName.Text = "Job Name";
            // 
            // txtJobName
            // 
            txtJobName.Location = new System.Drawing.Point(120, 12);
            txtJobName.Name = "txtJobName";
            txtJobName.Size = new System.Drawing.Size(350, 23);
            txtJobName.TabIndex = 0;
            // 
            // lblServer
            // 
            lblServer.AutoSize = true;
            lblServer.Location = new System.Drawing.Point(12, 44);
            lblServer.Name = "lblServer";
            lblServer.Text = "Server";
            // 
            // txtServer
            // 
            txtServer.Location = new System.Drawing.Point(120, 41);
            txtServer.Name = "txtServer";
            txtServer.Size = new System.Drawing.Size(350, 23);
            txtServer.TabIndex = 1;
            // 
            // lblPath
            // 
            lblPath.AutoSize = true;
            lblPath.Location = new System.Drawing.Point(12, 73);
            lblPath.Name = "lblPath";
            lblPath.Text = "Path";
            // 
            // txtPath
            // 
            txtPath.Location = new System.Drawing.Point(120, 70);
            txtPath.Name = "txtPath";
            txtPath.Size = new System.Drawing.Size(350, 23);
            txtPath.TabIndex = 2;
            // 
            // lblFileInclusions
            // 
            lblFileInclusions.AutoSize = true;
            lblFileInclusions.Location = new System.Drawing.Point(12, 102);
            lblFileInclusions.Name = "lblFileInclusions";
            lblFileInclusions.Text = "File Inclusions";
            // 
            // txtFileInclusions
            // 
            txtFileInclusions.Location = new System.Drawing.Point(120, 99);
            txtFileInclusions.Name = "txtFileInclusions";
            txtFileInclusions.Size = new System.Drawing.Size(350, 23);
            txtFileInclusions.TabIndex = 3;
            // 
            // lblPatterns
            // 
            lblPatterns.AutoSize = true;
            lblPatterns.Location = new System.Drawing.Point(12, 131);
            lblPatterns.Name = "lblPatterns";
            lblPatterns.Text = "Scan for";
            // 
            // clbPatterns
            // 
            clbPatterns.CheckOnClick = true;
            clbPatterns.Location = new System.Drawing.Point(120, 128);
            clbPatterns.Name = "clbPatterns";
            clbPatterns.Size = new System.Drawing.Size(350, 130);
            clbPatterns.TabIndex = 4;
            // 
            // lblShareFolder
            // 
            lblShareFolder.AutoSize = true;
            lblShareFolder.Location = new System.Drawing.Point(12, 267);
            lblShareFolder.Name = "lblShareFolder";
            lblShareFolder.Text = "Share Folder";
            // 
            // txtShareFolder
            // 
            txtShareFolder.ReadOnly = true;
            txtShareFolder.Location = new System.Drawing.Point(120, 264);
            txtShareFolder.Name = "txtShareFolder";
            txtShareFolder.Size = new System.Drawing.Size(350, 23);
            txtShareFolder.TabIndex = 5;
            // 
            // btnOK
            // 
            btnOK.Location = new System.Drawing.Point(314, 299);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 23);
            btnOK.TabIndex = 6;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(395, 299);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 7;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // JobForm
            // 
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(484, 334);
            Controls.Add(lblJobName);
            Controls.Add(txtJobName);
            Controls.Add(lblServer);
            Controls.Add(txtServer);
            Controls.Add(lblPath);
            Controls.Add(txtPath);
            Controls.Add(lblFileInclusions);
            Controls.Add(txtFileInclusions);
            Controls.Add(lblPatterns);
            Controls.Add(clbPatterns);
            Controls.Add(lblShareFolder);
            Controls.Add(txtShareFolder);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "JobForm";
            Text = "Scan Job";
            Load += JobForm_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.Label lblJobName;
        private System.Windows.Forms.TextBox txtJobName;
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Label lblPath;
        private System.Windows.Forms.TextBox txtPath;
        private System.Windows.Forms.Label lblFileInclusions;
        private System.Windows.Forms.TextBox txtFileInclusions;
        private System.Windows.Forms.Label lblPatterns;
        private System.Windows.Forms.CheckedListBox clbPatterns;
        private System.Windows.Forms.Label lblShareFolder;
        private System.Windows.Forms.TextBox txtShareFolder;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
