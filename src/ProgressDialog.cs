/*
 * Shows a small fixed-size window without a control box, whose label animates "Working" while a
 * task runs. The static Display and Finish manage one shared instance, so Finish must follow a
 * Display. The timer is enabled when the form is built and drives the animation.
 */
using System;
using System.Windows.Forms;

namespace ExGPG {
    public class ProgressDialog : Form {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.Timer busyTimer;

        private int _status;

        private static ProgressDialog _instance;

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.infoLabel = new System.Windows.Forms.Label();
            this.busyTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
		
            this.infoLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.infoLabel.Location = new System.Drawing.Point(0, 0);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(310, 76);
            this.infoLabel.TabIndex = 0;
            this.infoLabel.Text = "...";
            this.infoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.busyTimer.Enabled = true;
            this.busyTimer.Tick += new System.EventHandler(this.busyTimer_Tick);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(310, 76);
            this.ControlBox = false;
            this.Controls.Add(this.infoLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressDialog";
            this.Load += new System.EventHandler(this.ProgressDialog_Load);
            this.ResumeLayout(false);
		
        }
        #endregion

        public ProgressDialog() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        private void busyTimer_Tick(object sender, EventArgs e) {
            _status++;
            UpdateInfo();
        }

        private void UpdateInfo() {
            // The counter cycles through four frames. E.g. _status 5 gives 5 % 4 = 1, showing '>
            // Working <'.
            switch (_status % 4) {
                case 0: infoLabel.Text = "Working"; break;
                case 1: infoLabel.Text = "> Working <"; break;
                case 2: infoLabel.Text = ">> Working <<"; break;
                case 3: infoLabel.Text = ">>> Working <<<"; break;
            }
        }

        /// <summary>
        /// Load centers the window and restarts the animation from frame 0.
        /// </summary>
        private void ProgressDialog_Load(object sender, EventArgs e) {
            CenterToScreen();
            _status = 0;
            UpdateInfo();
        }

        public static void Display() {
            _instance = new ProgressDialog();
            _instance.Show();
        }

        public static void Finish() {
            _instance.Close();
            _instance.Dispose();
            _instance = null;
        }
    }
}
