/*
 * Shows a fixed-size window with an icon, three text lines and a progress bar, and once it loads
 * it runs SmartphoneFileCopy.Start on a separate thread.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

public class ProgressBar : Form {
    public ProgressBar() {
        InitializeComponent();
    }
    protected override void Dispose(bool disposing) {
        if (disposing) {
           if (components != null) {
                components.Dispose();
           }
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProgressBar));
        this.objProgressBar = new System.Windows.Forms.ProgressBar();
        this.lblLine2 = new System.Windows.Forms.Label();
        this.lblLine1 = new System.Windows.Forms.Label();
        this.pictureBox1 = new System.Windows.Forms.PictureBox();
        this.lblLine3 = new System.Windows.Forms.Label();
        this.SuspendLayout();
        this.objProgressBar.Location = new System.Drawing.Point(8, 112);
        this.objProgressBar.Maximum = 0;
        this.objProgressBar.Name = "objProgressBar";
        this.objProgressBar.Size = new System.Drawing.Size(392, 16);
        this.objProgressBar.Step = 1;
        this.objProgressBar.TabIndex = 0;
        this.lblLine2.Location = new System.Drawing.Point(56, 56);
        this.lblLine2.Name = "lblLine2";
        this.lblLine2.Size = new System.Drawing.Size(344, 48);
        this.lblLine2.TabIndex = 1;
        this.lblLine1.Location = new System.Drawing.Point(56, 8);
        this.lblLine1.Name = "lblLine1";
        this.lblLine1.Size = new System.Drawing.Size(344, 14);
        this.lblLine1.TabIndex = 2;
        this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
        this.pictureBox1.Location = new System.Drawing.Point(8, 8);
        this.pictureBox1.Name = "pictureBox1";
        this.pictureBox1.Size = new System.Drawing.Size(32, 32);
        this.pictureBox1.TabIndex = 3;
        this.pictureBox1.TabStop = false;
        this.lblLine3.Location = new System.Drawing.Point(56, 32);
        this.lblLine3.Name = "lblLine3";
        this.lblLine3.Size = new System.Drawing.Size(72, 16);
        this.lblLine3.TabIndex = 4;
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.BackColor = System.Drawing.SystemColors.Control;
        this.CausesValidation = false;
        this.ClientSize = new System.Drawing.Size(410, 135);
        this.Controls.Add(this.lblLine2);
        this.Controls.Add(this.lblLine3);
        this.Controls.Add(this.pictureBox1);
        this.Controls.Add(this.objProgressBar);
        this.Controls.Add(this.lblLine1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
        this.MaximizeBox = false;
        this.Name = "ProgressBar";
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.Text = "Smartphone File Copy";
        this.Load += new System.EventHandler(LoadProgressBar);
        this.ResumeLayout(false);
    }

    private System.ComponentModel.Container components = null;
    /// <summary>
    /// These controls are public so the transfer code can set their values and text.
    /// </summary>
    public System.Windows.Forms.ProgressBar objProgressBar;
    public System.Windows.Forms.Label lblLine2;
    public System.Windows.Forms.Label lblLine1;
    private System.Windows.Forms.PictureBox pictureBox1;
    public System.Windows.Forms.Label lblLine3;

    /// <summary>
    /// The work starts after the form loads and runs off the UI thread, so the window keeps
    /// painting while files are transferred.
    /// </summary>
    private void LoadProgressBar(System.Object sender, System.EventArgs e) {
        ThreadStart MyThreadStart = new ThreadStart(SmartphoneFileCopy.Start);
        Thread MyThread = new Thread(MyThreadStart);
        MyThread.Start();
    }

}
