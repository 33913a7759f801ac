namespace UpdaterVersion10
{
    partial class UpdaterV10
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
            this.gb_Start = new System.Windows.Forms.GroupBox();
            this.btn_StartCancel = new System.Windows.Forms.Button();
            this.btn_NextStart = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.gb_Update = new System.Windows.Forms.GroupBox();
            this.Pb_Download = new System.Windows.Forms.ProgressBar();
            this.rtb_Progress = new System.Windows.Forms.RichTextBox();
            this.btn_UpdateStart = new System.Windows.Forms.Button();
            this.btn_Done = new System.Windows.Forms.Button();
            this.gb_Start.SuspendLayout();
            this.gb_Update.SuspendLayout();
            this.SuspendLayout();
            // 
            // gb_Start
            // 
            this.gb_Start.Controls.Add(this.btn_StartCancel);
            this.gb_Start.Controls.Add(this.btn_NextStart);
            this.gb_Start.Controls.Add(this.label1);
            this.gb_Start.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gb_Start.Location = new System.Drawing.Point(12, 509);
            this.gb_Start.Name = "gb_Start";
            this.gb_Start.Size = new System.Drawing.Size(59, 20);
            this.gb_Start.TabIndex = 0;
            this.gb_Start.TabStop = false;
            this.gb_Start.Text = "Start";
            // 
            // btn_StartCancel
            // 
            this.btn_StartCancel.Location = new System.Drawing.Point(32, 349);
            this.btn_StartCancel.Name = "btn_StartCancel";
            this.btn_StartCancel.Size = new System.Drawing.Size(75, 23);
            this.btn_StartCancel.TabIndex = 2;
            this.btn_StartCancel.Text = "Cancel";
            this.btn_StartCancel.UseVisualStyleBackColor = true;
            this.btn_StartCancel.Click += new System.EventHandler(this.btn_StartCancel_Click);
            // 
            // btn_NextStart
            // 
            this.btn_NextStart.Location = new System.Drawing.Point(660, 350);
            this.btn_NextStart.Name = "btn_NextStart";
            this.btn_NextStart.Size = new System.Drawing.Size(75, 23);
            this.btn_NextStart.TabIndex = 1;
            this.btn_NextStart.Text = "Next";
            this.btn_NextStart.UseVisualStyleBackColor = true;
            this.btn_NextStart.Click += new System.EventHandler(this.btn_NextStart_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(22, 46);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(639, 34);
            this.label1.TabIndex = 0;
            this.label1.Text = "This is a special Updater for xLab Version 10.  It is used only for CALSARIX.\r\nDO NOT USE THIS UPDATER FOR ANY OTHER XLAB VERSION!  YOU WILL BREAK IT!";
            // 
            // gb_Update
            // 
            this.gb_Update.Controls.Add(this.btn_Done);
            this.gb_Update.Controls.Add(this.Pb_Download);
            this.gb_Update.Controls.Add(this.rtb_Progress);
            this.gb_Update.Controls.Add(this.btn_UpdateStart);
            this.gb_Update.Location = new System.Drawing.Point(10, 12);
            this.gb_Update.Name = "gb_Update";
            this.gb_Update.Size = new System.Drawing.Size(778, 491);
            this.gb_Update.TabIndex = 1;
            this.gb_Update.TabStop = false;
            this.gb_Update.Text = "Update";
            // 
            // Pb_Download
            // 
            this.Pb_Download.Location = new System.Drawing.Point(11, 56);
            this.Pb_Download.Name = "Pb_Download";
            this.Pb_Download.Size = new System.Drawing.Size(744, 23);
            this.Pb_Download.TabIndex = 2;
            // 
            // rtb_Progress
            // 
            this.rtb_Progress.Location = new System.Drawing.Point(11, 99);
            this.rtb_Progress.Name = "rtb_Progress";
            this.rtb_Progress.Size = new System.Drawing.Size(744, 279);
            this.rtb_Progress.TabIndex = 1;
            this.rtb_Progress.Text = "";
            // 
            // btn_UpdateStart
            // 
            this.btn_UpdateStart.Location = new System.Drawing.Point(610, 17);
            this.btn_UpdateStart.Name = "btn_UpdateStart";
            this.btn_UpdateStart.Size = new System.Drawing.Size(75, 23);
            this.btn_UpdateStart.TabIndex = 0;
            this.btn_UpdateStart.Text = "Start";
            this.btn_UpdateStart.UseVisualStyleBackColor = true;
            this.btn_UpdateStart.Click += new System.EventHandler(this.btn_UpdateStart_Click);
            // 
            // btn_Done
            // 
            this.btn_Done.Location = new System.Drawing.Point(695, 432);
            this.btn_Done.Name = "btn_Done";
            this.btn_Done.Size = new System.Drawing.Size(75, 23);
            this.btn_Done.TabIndex = 3;
            this.btn_Done.Text = "Done";
            this.btn_Done.UseVisualStyleBackColor = true;
            this.btn_Done.Visible = false;
            this.btn_Done.Click += new System.EventHandler(this.btn_Done_Click);
            // 
            // UpdaterV10
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 532);
            this.Controls.Add(this.gb_Update);
            this.Controls.Add(this.gb_Start);
            this.Name = "UpdaterV10";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.Shown += new System.EventHandler(this.UpdaterV10_Shown);
            this.gb_Start.ResumeLayout(false);
            this.gb_Start.PerformLayout();
            this.gb_Update.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox gb_Start;
        private System.Windows.Forms.Button btn_StartCancel;
        private System.Windows.Forms.Button btn_NextStart;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox gb_Update;
        private System.Windows.Forms.ProgressBar Pb_Download;
        private System.Windows.Forms.RichTextBox rtb_Progress;
        private System.Windows.Forms.Button btn_UpdateStart;
        private System.Windows.Forms.Button btn_Done;
    }
}
