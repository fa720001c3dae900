namespace BelroLio.UI
{
    partial class DataClassType
    {
        private void InitializeComponent()
        {
            lblClassName = new System.Windows.Forms.Label();
            txtClassName = new System.Windows.Forms.TextBox();
            lblClassType = new System.Windows.Forms.Label();
            cmbClassType = new System.Windows.Forms.ComboBox();
            lblPattern = new System.Windows.Forms.Label();
            txtPattern = new System.Windows.Forms.TextBox();
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // lblClassName
            // 
            lblClassName.AutoSize = true;
            lblClassName.Location = new System.Drawing.Point(12, 15);
            lblClassName.Name = "lblClassName";
            lblClassName.Text = "Class Name";
            // 
            // txtClassName
            // 
            txtClassName.Location = new System.Drawing.Point(170, 12);
            txtClassName.Name = "txtClassName";
            txtClassName.Size = new System.Drawing.Size(300, 23);
            txtClassName.TabIndex = 0;
            // 
            // lblClassType
            // 
            lblClassType.AutoSize = true;
            lblClassType.Location = new System.Drawing.Point(12, 44);
            lblClassType.Name = "lblClassType";
            lblClassType.Text = "Class Type";
            // 
            // cmbClassType
            // 
            cmbClassType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbClassType.Items.AddRange(new object[] { "PII", "Sensitive" });
            cmbClassType.Location = new System.Drawing.Point(170, 41);
            cmbClassType.Name = "cmbClassType";
            cmbClassType.Size = new System.Drawing.Size(120, 23);
            cmbClassType.TabIndex = 1;
            // 
            // lblPattern
            // 
            lblPattern.AutoSize = true;
            lblPattern.Location = new System.Drawing.Point(12, 73);
            lblPattern.Name = "lblPattern";
            lblPattern.Text = "RegEx Search Expression";
            // 
            // txtPattern
            // 
            txtPattern.Location = new System.Drawing.Point(170, 70);
            txtPattern.Name = "txtPattern";
            txtPattern.Size = new System.Drawing.Size(300, 23);
            txtPattern.TabIndex = 2;
            // 
            // btnOK
            // 
            btnOK.Location = new System.Drawing.Point(314, 108);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 23);
            btnOK.TabIndex = 3;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(395, 108);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // DataClassType
            // 
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(484, 143);
            Controls.Add(lblClassName);
            Controls.Add(txtClassName);
            Controls.Add(lblClassType);
            Controls.Add(cmbClassType);
            Controls.Add(lblPattern);
            Controls.Add(txtPattern);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DataClassType";
            Text = "Data Class Type";
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.Label lblClassName;
        private System.Windows.Forms.TextBox txtClassName;
        private System.Windows.Forms.Label lblClassType;
        private System.Windows.Forms.ComboBox cmbClassType;
        private System.Windows.Forms.Label lblPattern;
        private System.Windows.Forms.TextBox txtPattern;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
