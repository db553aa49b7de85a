namespace BRIRITOR.AutoUpdateClient.WindowClient
{
    partial class Form1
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
            this.uxStart = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.uxUpdateList = new System.Windows.Forms.ListBox();
            this.uxDownloadProcess = new System.Windows.Forms.ProgressBar();
            this.uxStop = new System.Windows.Forms.Button();
            this.uxMessageArea = new System.Windows.Forms.TextBox();
            this.uxUpdates = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uxStart
            // 
            this.uxStart.Location = new System.Drawing.Point(272, 301);
            this.uxStart.Name = "uxStart";
            this.uxStart.Size = new System.Drawing.Size(79, 24);
            this.uxStart.TabIndex = 0;
            this.uxStart.Text = "Start";
            this.uxStart.UseVisualStyleBackColor = true;
            this.uxStart.Click += new System.EventHandler(this.uxStart_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // uxUpdateList
            // 
            this.uxUpdateList.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uxUpdateList.FormattingEnabled = true;
            this.uxUpdateList.ItemHeight = 18;
            this.uxUpdateList.Location = new System.Drawing.Point(12, 34);
            this.uxUpdateList.Name = "uxUpdateList";
            this.uxUpdateList.Size = new System.Drawing.Size(419, 166);
            this.uxUpdateList.TabIndex = 2;
            // 
            // uxDownloadProcess
            // 
            this.uxDownloadProcess.Location = new System.Drawing.Point(12, 274);
            this.uxDownloadProcess.Name = "uxDownloadProcess";
            this.uxDownloadProcess.Size = new System.Drawing.Size(419, 21);
            this.uxDownloadProcess.TabIndex = 3;
            // 
            // uxStop
            // 
            this.uxStop.Location = new System.Drawing.Point(352, 301);
            this.uxStop.Name = "uxStop";
            this.uxStop.Size = new System.Drawing.Size(79, 24);
            this.uxStop.TabIndex = 5;
            this.uxStop.Text = "Stop";
            this.uxStop.UseVisualStyleBackColor = true;
            this.uxStop.Click += new System.EventHandler(this.uxStop_Click);
            // 
            // uxMessageArea
            // 
            this.uxMessageArea.Location = new System.Drawing.Point(13, 204);
            this.uxMessageArea.Multiline = true;
            this.uxMessageArea.Name = "uxMessageArea";
            this.uxMessageArea.ReadOnly = true;
            this.uxMessageArea.Size = new System.Drawing.Size(418, 64);
            this.uxMessageArea.TabIndex = 6;
            // 
            // uxUpdates
            // 
            this.uxUpdates.AutoSize = true;
            this.uxUpdates.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uxUpdates.Location = new System.Drawing.Point(12, 9);
            this.uxUpdates.Name = "uxUpdates";
            this.uxUpdates.Size = new System.Drawing.Size(128, 19);
            this.uxUpdates.TabIndex = 7;
            this.uxUpdates.Text = "Update Available";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(191, 301);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 8;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(443, 334);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.uxUpdates);
            this.Controls.Add(this.uxMessageArea);
            this.Controls.Add(this.uxStop);
            this.Controls.Add(this.uxDownloadProcess);
            this.Controls.Add(this.uxUpdateList);
            this.Controls.Add(this.uxStart);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "BRIRITOR Software Online Updater";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button uxStart;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ListBox uxUpdateList;
        private System.Windows.Forms.ProgressBar uxDownloadProcess;
        private System.Windows.Forms.Button uxStop;
        private System.Windows.Forms.TextBox uxMessageArea;
        private System.Windows.Forms.Label uxUpdates;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
    }
}
