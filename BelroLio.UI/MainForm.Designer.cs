namespace BelroLio.UI
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components;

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
            ClassTypes = new System.Windows.Forms.TabControl();
            ScanJobs = new System.Windows.Forms.TabPage();
            btnDuplicate = new System.Windows.Forms.Button();
            btn_Refresh = new System.Windows.Forms.Button();
            btn_DeleteJob = new System.Windows.Forms.Button();
            btn_AddJob = new System.Windows.Forms.Button();
            gridScanJobs = new System.Windows.Forms.DataGridView();
            DataTypes = new System.Windows.Forms.TabPage();
            deleteClassType = new System.Windows.Forms.Button();
            addClassType = new System.Windows.Forms.Button();
            gridClassTypes = new System.Windows.Forms.DataGridView();
            ClassTypes.SuspendLayout();
            ScanJobs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gridScanJobs).BeginInit();
            DataTypes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gridClassTypes).BeginInit();
            SuspendLayout();
            // 
            // ClassTypes
            // 
            ClassTypes.Controls.Add(ScanJobs);
            ClassTypes.Controls.Add(DataTypes);
            ClassTypes.Location = new System.Drawing.Point(44, 12);
            ClassTypes.Name = "ClassTypes";
            ClassTypes.SelectedIndex = 0;
            ClassTypes.Size = new System.Drawing.Size(841, 455);
            ClassTypes.TabIndex = 0;
            // 
            // ScanJobs
            // 
            ScanJobs.Controls.Add(btnDuplicate);
            ScanJobs.Controls.Add(btn_Refresh);
            ScanJobs.Controls.Add(btn_DeleteJob);
            ScanJobs.Controls.Add(btn_AddJob);
            ScanJobs.Controls.Add(gridScanJobs);
            ScanJobs.Location = new System.Drawing.Point(4, 24);
            ScanJobs.Name = "ScanJobs";
            ScanJobs.Padding = new System.Windows.Forms.Padding(3);
            ScanJobs.Size = new System.Drawing.Size(833, 427);
            ScanJobs.TabIndex = 0;
            ScanJobs.Text = "Scan Jobs";
            ScanJobs.UseVisualStyleBackColor = true;
            // 
            // btnDuplicate
            // 
            btnDuplicate.Location = new System.Drawing.Point(176, 389);
            btnDuplicate.Name = "btnDuplicate";
            btnDuplicate.Size = new System.Drawing.Size(107, 23);
            btnDuplicate.TabIndex = 4;
            btnDuplicate.Text = "Duplicate Job";
            btnDuplicate.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            btnDuplicate.UseVisualStyleBackColor = true;
            btnDuplicate.Click += btnDuplicate_Click;
            // 
            // btn_Refresh
            // 
            btn_Refresh.Location = new System.Drawing.Point(741, 389);
            btn_Refresh.Name = "btn_Refresh";
            btn_Refresh.Size = new System.Drawing.Size(75, 23);
            btn_Refresh.TabIndex = 3;
            btn_Refresh.Text = "Refresh";
            btn_Refresh.UseVisualStyleBackColor = true;
            btn_Refresh.Click += btn_Refresh_Click;
            // 
            // btn_DeleteJob
            // 
            btn_DeleteJob.Location = new System.Drawing.Point(92, 389);
            btn_DeleteJob.Name = "btn_DeleteJob";
            btn_DeleteJob.Size = new System.Drawing.Size(75, 23);
            btn_DeleteJob.TabIndex = 2;
            btn_DeleteJob.Text = "Delete";
            btn_DeleteJob.UseVisualStyleBackColor = true;
            btn_DeleteJob.Click += btn_DeleteJob_Click;
            // 
            // btn_AddJob
            // 
            btn_AddJob.Location = new System.Drawing.Point(8, 389);
            btn_AddJob.Name = "btn_AddJob";
            btn_AddJob.Size = new System.Drawing.Size(75, 23);
            btn_AddJob.TabIndex = 1;
            btn_AddJob.Text = "Add";
            btn_AddJob.UseVisualStyleBackColor = true;
            btn_AddJob.Click += btn_AddJob_Click;
            // 
            // gridScanJobs
            // 
            gridScanJobs.AllowUserToResizeColumns = false;
            gridScanJobs.AllowUserToResizeRows = false;
            gridScanJobs.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            gridScanJobs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridScanJobs.Location = new System.Drawing.Point(6, 15);
            gridScanJobs.Name = "gridScanJobs";
            gridScanJobs.Size = new System.Drawing.Size(810, 358);
            gridScanJobs.TabIndex = 0;
            // 
            // DataTypes
            // 
            DataTypes.Controls.Add(deleteClassType);
            DataTypes.Controls.Add(addClassType);
            DataTypes.Controls.Add(gridClassTypes);
            DataTypes.Location = new System.Drawing.Point(4, 24);
            DataTypes.Name = "DataTypes";
            DataTypes.Padding = new System.Windows.Forms.Padding(3);
            DataTypes.Size = new System.Drawing.Size(833, 427);
            DataTypes.TabIndex = 1;
            DataTypes.Text = "Data Class Types";
            DataTypes.UseVisualStyleBackColor = true;
            // 
            // deleteClassType
            // 
            deleteClassType.Location = new System.Drawing.Point(87, 392);
            deleteClassType.Name = "deleteClassType";
            deleteClassType.Size = new System.Drawing.Size(75, 23);
            deleteClassType.TabIndex = 2;
            deleteClassType.Text = "Delete";
            deleteClassType.UseVisualStyleBackColor = true;
            deleteClassType.Click += deleteClassType_Click;
            // 
            // addClassType
            // 
            addClassType.Location = new System.Drawing.Point(6, 392);
            addClassType.Name = "addClassType";
            addClassType.Size = new System.Drawing.Size(75, 23);
            addClassType.TabIndex = 1;
            addClassType.Text = "Add";
            addClassType.UseVisualStyleBackColor = true;
            addClassType.Click += addClassType_Click;
            // 
            // gridClassTypes
            // 
            gridClassTypes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridClassTypes.Location = new System.Drawing.Point(6, 6);
            gridClassTypes.Name = "gridClassTypes";
            gridClassTypes.Size = new System.Drawing.Size(821, 380);
            gridClassTypes.TabIndex = 0;
            // 
            // MainForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(929, 494);
            Controls.Add(ClassTypes);
            MaximizeBox = false;
            Name = "MainForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "LT Auditor+ Sensitive Data Scanner";
            Load += MainForm_Load_1;
            ClassTypes.ResumeLayout(false);
            ScanJobs.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)gridScanJobs).EndInit();
            DataTypes.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)gridClassTypes).EndInit();
            ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl ClassTypes;
        private System.Windows.Forms.TabPage ScanJobs;
        private System.Windows.Forms.TabPage DataTypes;
        private System.Windows.Forms.DataGridView gridClassTypes;
        private System.Windows.Forms.Button deleteClassType;
        private System.Windows.Forms.Button addClassType;
        private System.Windows.Forms.Button btn_DeleteJob;
        private System.Windows.Forms.Button btn_AddJob;
        private System.Windows.Forms.DataGridView gridScanJobs;
        private System.Windows.Forms.Button btn_Refresh;
        private System.Windows.Forms.Button btnDuplicate;
    }
}
