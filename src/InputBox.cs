    /*
     * A modal unlock dialog, which AppStart.TrialVersion shows. It opens with only Unlock and
     * Trial visible. Either click hides both buttons and shows Ok and Exit, plus the license-key
     * or the trial-key controls. The two text boxes sit at the same spot. Ok tells the two paths
     * apart by which text box is visible. The trial path only needs the random number shown on the
     * form. The license path must match AppStart.strLicenseKey and then stores it in HKLM.
     */
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Resources;
    using System.Diagnostics;

public class InputBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.Label lblRandomInt;
		private System.Windows.Forms.TextBox txtTrialKey;
		private System.Windows.Forms.Label lblTrialKey;
		private System.Windows.Forms.TextBox txtLicenseKey;
		private System.Windows.Forms.Label lblLicenseKey;
		private System.Windows.Forms.Button btnUnlock;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Button btnTrial;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public InputBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // The number is drawn once in the constructor, so each new dialog asks for a different
            // trial number. Next() never returns a negative value.
            Random rndGen = new Random(System.DateTime.Now.GetHashCode());
       
            lblRandomInt.Text = rndGen.Next().ToString();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(InputBox));
			this.btnOk = new System.Windows.Forms.Button();
			this.txtTrialKey = new System.Windows.Forms.TextBox();
			this.lblTrialKey = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.lblRandomInt = new System.Windows.Forms.Label();
			this.btnExit = new System.Windows.Forms.Button();
			this.txtLicenseKey = new System.Windows.Forms.TextBox();
			this.lblLicenseKey = new System.Windows.Forms.Label();
			this.btnUnlock = new System.Windows.Forms.Button();
			this.btnTrial = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(96, 112);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(104, 32);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "Ok";
			this.btnOk.Visible = false;
			this.btnOk.Click += new System.EventHandler(this.ClickOk);
			// 
			// txtTrialKey
			// 
			this.txtTrialKey.Location = new System.Drawing.Point(16, 80);
			this.txtTrialKey.Name = "txtTrialKey";
			this.txtTrialKey.Size = new System.Drawing.Size(408, 20);
			this.txtTrialKey.TabIndex = 6;
			this.txtTrialKey.Text = "";
			this.txtTrialKey.Visible = false;
			// 
			// lblTrialKey
			// 
			this.lblTrialKey.Location = new System.Drawing.Point(16, 64);
			this.lblTrialKey.Name = "lblTrialKey";
			this.lblTrialKey.Size = new System.Drawing.Size(320, 16);
			this.lblTrialKey.TabIndex = 7;
			this.lblTrialKey.Text = "To continue using trial mode enter the following number below:";
			this.lblTrialKey.Visible = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(440, 40);
			this.label1.TabIndex = 8;
			this.label1.Text = "Smartphone File Copy is locked.  If you have purchased Smartphone File Copy then " +
				"click \"Unlock\" to enter your license number, otherwise click \"Trial\" to use the" +
				" trial version.  Smartphone File Copy can be purchased at:";
			// 
			// linkLabel1
			// 
			this.linkLabel1.Location = new System.Drawing.Point(288, 32);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(240, 16);
			this.linkLabel1.TabIndex = 9;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "www.LanbeNo.example";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ClickLink);
			// 
			// lblRandomInt
			// 
			this.lblRandomInt.Location = new System.Drawing.Point(328, 64);
			this.lblRandomInt.Name = "lblRandomInt";
			this.lblRandomInt.Size = new System.Drawing.Size(88, 16);
			this.lblRandomInt.TabIndex = 10;
			this.lblRandomInt.Visible = false;
			// 
			// btnExit
			// 
			this.btnExit.Location = new System.Drawing.Point(264, 112);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(104, 32);
			this.btnExit.TabIndex = 11;
			this.btnExit.Text = "Exit";
			this.btnExit.Visible = false;
			this.btnExit.Click += new System.EventHandler(this.ClickExit);
			// 
			// txtLicenseKey
			// 
			this.txtLicenseKey.Location = new System.Drawing.Point(16, 80);
			this.txtLicenseKey.Name = "txtLicenseKey";
			this.txtLicenseKey.Size = new System.Drawing.Size(408, 20);
			this.txtLicenseKey.TabIndex = 12;
			this.txtLicenseKey.Text = "";
			this.txtLicenseKey.Visible = false;
			// 
			// lblLicenseKey
			// 
			this.lblLicenseKey.Location = new System.Drawing.Point(16, 64);
			this.lblLicenseKey.Name = "lblLicenseKey";
			this.lblLicenseKey.Size = new System.Drawing.Size(224, 16);
			this.lblLicenseKey.TabIndex = 13;
			this.lblLicenseKey.Text = "Enter Smartphone File Copy license key:";
			this.lblLicenseKey.Visible = false;
			// 
			// btnUnlock
			// 
			this.btnUnlock.Location = new System.Drawing.Point(96, 112);
			this.btnUnlock.Name = "btnUnlock";
			this.btnUnlock.Size = new System.Drawing.Size(104, 32);
			this.btnUnlock.TabIndex = 14;
			this.btnUnlock.Text = "Unlock";
			this.btnUnlock.Click += new System.EventHandler(this.ClickUnlock);
			// 
			// btnTrial
			// 
			this.btnTrial.Location = new System.Drawing.Point(264, 112);
			this.btnTrial.Name = "btnTrial";
			this.btnTrial.Size = new System.Drawing.Size(104, 32);
			this.btnTrial.TabIndex = 15;
			this.btnTrial.Text = "Trial";
			this.btnTrial.Click += new System.EventHandler(this.ClickTrial);
			// 
			// InputBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(464, 157);
			this.ControlBox = false;
			this.Controls.Add(this.btnTrial);
			this.Controls.Add(this.btnUnlock);
			this.Controls.Add(this.lblLicenseKey);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.lblRandomInt);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblTrialKey);
			this.Controls.Add(this.txtTrialKey);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.txtLicenseKey);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputBox";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Smartphone File Copy - UNLOCK";
			this.ResumeLayout(false);

		}
		#endregion

        private void ClickOk(object sender, System.EventArgs e)
        {

            // btnOk stays hidden until ClickUnlock or ClickTrial runs. Both handlers hide both
            // buttons, so only one of the two paths can be active.
            if (txtTrialKey.Visible == true)
            {
                // This is an exact string comparison, so any extra spaces or leading zeros make
                // the key invalid.
                if (lblRandomInt.Text == txtTrialKey.Text)
                    this.Close();
                else
                    MessageBox.Show("Invalid key entered, please check the key and try again", "Error...", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            else if (txtLicenseKey.Text == AppStart.strLicenseKey)
            {
                // The value is named "LicenseKey" and is written under AppStart.strAppRegPath in
                // HKEY_LOCAL_MACHINE.
                AppStart.SetValue_HKLM(AppStart.strAppRegPath, "LicenseKey", AppStart.strLicenseKey);
                MessageBox.Show("License key accepted, Smartphone File Copy has been unlocked", "Smartphone File Copy", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
                
            }
            else
                MessageBox.Show("Invalid key entered, please check the key and try again", "Error...", MessageBoxButtons.OK, MessageBoxIcon.Error);
        
        
        }


        private void ClickExit(object sender, System.EventArgs e)
        {
            // The form has no control box, so Exit is the only way out without a valid key. It
            // ends the whole process, not just this dialog.
            Environment.Exit(0);
        }


        private void ClickLink(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            Process proc = new Process();
            
            // The browser is started directly by executable name, with the link's address as its
            // argument.
            proc.StartInfo.FileName = "IExplore";
            proc.StartInfo.Arguments = "www.LanbeNo.example";
            proc.Start();
        }


        private void ClickUnlock(object sender, System.EventArgs e)
        {
            // The license controls take the place that the trial controls would use.
            txtLicenseKey.Visible = true;
            lblLicenseKey.Visible = true;

            btnUnlock.Visible = false;
            btnTrial.Visible = false;
            btnOk.Visible = true;
            btnExit.Visible = true;
        }



        private void ClickTrial(object sender, System.EventArgs e)
        {
            txtTrialKey.Visible = true;
            lblTrialKey.Visible = true;
            // The random number stays hidden until now, so it is shown only on the trial path.
            lblRandomInt.Visible = true;

            btnUnlock.Visible = false;
            btnTrial.Visible = false;
            btnOk.Visible = true;
            btnExit.Visible = true;
        }
    }
