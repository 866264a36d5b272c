/*
 * Starts the program. Main exits with an error box unless at least three command-line arguments
 * were passed and RAPI.DLL and CEUTIL.DLL are in the system folder. It then sets the license key
 * and registry path, stores the arguments and runs frmProgressBar as the main form. InputBox reads
 * these static fields, compares typed text with strLicenseKey and saves it through SetValue_HKLM.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
	


public class AppStart 
{

	//variable declarations
	public static string[] aryAppArgs;
	public static ProgressBar frmProgressBar;

	//Registry values
	public static string strLicenseKey;
	public static string strAppRegPath;


	[STAThread]
	static void Main(string[] args)
	{
		if(args.GetLength(0) < 3) {
			MessageBox.Show("Missing application parameters, please reinstall application", "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			Environment.Exit(0);
		}

		if(!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\RAPI.DLL")) {
			MessageBox.Show("Missing RAPI.DLL, please check that you device connectivity software is properly installed", "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			Environment.Exit(0);
		}

		if(!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\CEUTIL.DLL")) {
			MessageBox.Show("Missing CEUTIL.DLL, please check that you device connectivity software is properly installed", "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			Environment.Exit(0);
		}

		// This must run before any form is created, so strLicenseKey and strAppRegPath are set by
		// the time a form reads them.
		SetupApp();

		//store main arguments
		aryAppArgs = args;

		frmProgressBar = new ProgressBar();
		// Application.Run blocks until frmProgressBar closes, which ends Main.
		Application.Run(frmProgressBar);
	}


    public static void TrialVersion ()
    {
        //popup the unlock window
        InputBox frmInput = new InputBox();
        frmInput.ShowDialog();
    }

    public static void SetupApp()
    {
        strLicenseKey = "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";
        strAppRegPath = "SOFTWARE\\SFC";
    }

    /// <summary>
    /// CreateSubKey makes any missing part of the path, and the key is then reopened writable
    /// before SetValue.
    /// </summary>
    public static void SetValue_HKLM(string strKeyPath, string strValueName, string strValueData)
    {
        //create the sub key
        RegistryKey regKey = Registry.LocalMachine.CreateSubKey(strKeyPath);
        //open and write key
        regKey = Registry.LocalMachine.OpenSubKey(strKeyPath, true);
        regKey.SetValue(strValueName, strValueData);
    }

    public static string GetValue_HKLM(string strKeyPath, string strValueName)
    {
        RegistryKey regKey = Registry.LocalMachine.OpenSubKey(strKeyPath);

        // "-1" marks a missing key, while a missing value inside an existing key yields ""
        // instead.
        if (regKey == null)
            return "-1";
        else
            return regKey.GetValue(strValueName, "").ToString();
    }
}
