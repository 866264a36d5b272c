/*
 * Copies or moves files to a device by running the external Cecopy tool once per file, and drives
 * the ProgressBar form from a worker thread. Start reads the arguments, turns directories into
 * file paths relative to the items' lowest common directory, sets up one reusable Process, and
 * then transfers each file in turn. All state is held in static fields that earlier steps fill for
 * later ones, so the methods rely on the order in which Start calls them. For each file, the
 * tool's output is streamed into a temp file, and a polling loop reads it to move the bar in
 * kilobytes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using FunctionLibrary;

public class SmartphoneFileCopy {
    private static bool blnMoveMode = false;
    private static string strTransferMode="Copying";
    private static string strDestinationDir = "";
    /// <summary>
    /// This prefix is stripped from each item and added back in TransferFiles, so a source path is
    /// this value plus the relative path.
    /// </summary>
    private static string strLowestCommonDir = "";
    /// <summary>
    /// The path is fixed once, but the file itself is recreated by each transfer and deleted at its
    /// end.
    /// </summary>
    private static string strAppOutputFile = System.IO.Path.GetTempFileName();
    private static string[] aryItemsToTransfer = new string[0];
    private static string[] aryFilesToTransfer = new string[0];
    public static Process objProcess;

    public static void Start() {
        ParseCommandLineParameters(AppStart.aryAppArgs);
        GetListOfFilesToTransfer();
        SetupCeCopyProcess();

        AppStart.frmProgressBar.lblLine3.Text = "to";
        AppStart.frmProgressBar.Text = strTransferMode;
        TransferFiles();
    }

    /// <summary>
    /// Argument 0 is the destination and argument 1 is the mode, where "MOVE" in any case means
    /// move and anything else means copy. Every later argument is an item to transfer.
    /// </summary>
    private static void ParseCommandLineParameters(string[] aryCommandLineParameters) {
        // A trailing backslash is trimmed because TransferFiles inserts one between the
        // destination and each relative path.
        strDestinationDir = FunctionLibrary.Common.TrimStringEnd(aryCommandLineParameters[0], @"\");
        if (aryCommandLineParameters[1].ToUpper() == "MOVE") {
            blnMoveMode = true;
            strTransferMode = "Moving";
        }
        for (int x = 2; x < aryCommandLineParameters.GetLength(0); x++) {
            aryItemsToTransfer = FunctionLibrary.Common.ExpandStringArray(aryItemsToTransfer, aryCommandLineParameters[x]);
        }
    }

    private static void GetListOfFilesToTransfer() {
        strLowestCommonDir = Common.GetLowestCommonDirectory(aryItemsToTransfer);
        foreach (string strItem in aryItemsToTransfer) {
            if (System.IO.Directory.Exists(strItem)) {
                // A directory adds all of its files, with paths relative to and including the
                // root, as the helper's name says.
                aryFilesToTransfer = Common.ExpandStringArray(aryFilesToTransfer, Common.GetFilesRelativeIncludeRoot(strItem));
            } else if (System.IO.File.Exists(strItem)) {
                // A plain file keeps only the part left after the common directory is removed,
                // which lines it up with the directory entries.
                aryFilesToTransfer = Common.ExpandStringArray(aryFilesToTransfer, strItem.Replace(strLowestCommonDir, ""));
            }
        }
        if (aryFilesToTransfer.GetLength(0) < 1) {
            Application.Exit();
        }
    }

    private static void SetupCeCopyProcess() {
        objProcess = new Process();
        objProcess.StartInfo.FileName = "Cecopy";
        // Output can only be redirected when shell execution is off.
        objProcess.StartInfo.UseShellExecute = false;
        objProcess.StartInfo.RedirectStandardOutput = true;
        objProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        objProcess.StartInfo.CreateNoWindow = true;
    }

    private static void TransferFiles() {
        string strSourceFile;
        string strDestinationFile;
        int intFileNumber = 0;
        foreach(string strFile in aryFilesToTransfer) {
            intFileNumber += 1;
            strSourceFile = strLowestCommonDir + strFile;
            strDestinationFile = strDestinationDir + @"\" + strFile;
            System.IO.FileInfo objSourceFile = new System.IO.FileInfo(strSourceFile);
            // The form belongs to the UI thread, so its controls are changed there.
            AppStart.frmProgressBar.Invoke((MethodInvoker)(() => {
                AppStart.frmProgressBar.objProgressBar.Value = 0;
                // The maximum is the size in whole kilobytes, so 5000 bytes gives 4. Files under
                // 1024 bytes would give 0, so they are raised to 1.
                AppStart.frmProgressBar.objProgressBar.Maximum = Convert.ToInt32(objSourceFile.Length / 1024);
                if (objSourceFile.Length < 1024) {
                    AppStart.frmProgressBar.objProgressBar.Maximum = 1;
                }
                AppStart.frmProgressBar.lblLine1.Text = objSourceFile.Name;
                AppStart.frmProgressBar.lblLine2.Text = strDestinationFile;
                AppStart.frmProgressBar.Text = strTransferMode + " " + intFileNumber + " of " + aryFilesToTransfer.Length.ToString();
            }));

            // The registry value is checked before every file, and AppStart.TrialVersion is called
            // whenever it differs from AppStart's key.
            if (AppStart.GetValue_HKLM(AppStart.strAppRegPath, "LicenseKey") != AppStart.strLicenseKey) {
                AppStart.TrialVersion();
            }
            
            TransferFile(strSourceFile, strDestinationFile);
        }
        System.Environment.Exit(1);
    }

    private static void TransferFile(string strSource, string strDestination) {
        if (!System.IO.File.Exists(strSource)) {
            return;
        }
        string strError = "";
        // The built argument is "source" "Dev:destination", with both parts quoted.
        objProcess.StartInfo.Arguments = @"""" + strSource + @""" ""Dev:" + strDestination + @"""";
        // Sharing ReadWrite and Delete lets the poll loop read the file while the copier holds it
        // open. A buffer size of 1 turns off FileStream buffering, so output reaches the file at
        // once.
        FileStream objOutputFile = new FileStream(strAppOutputFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete, 1);
        objProcess.Start();
        Stream objProcessOutput = objProcess.StandardOutput.BaseStream;
        // A separate thread keeps the redirected pipe drained, so the tool cannot stall on a full
        // pipe while this thread sleeps and polls.
        Thread objOutputThread = new Thread(() => {
            using (objOutputFile) {
                objProcessOutput.CopyTo(objOutputFile);
            }
        });
        objOutputThread.IsBackground = true;
        objOutputThread.Start();
        
        System.IO.FileInfo objSourceFile = new System.IO.FileInfo(strSource);

        while (!objProcess.HasExited) {
            Thread.Sleep(100);
            string strOutput = Common.GetStringFromLockedFile(strAppOutputFile, false);
            // Only text after "..." is parsed, and once it passes 30 characters the number before
            // "/" in what remains is taken as kilobytes done.
            strOutput = Common.GetStringAfter(strOutput, "...");

            if (strOutput.Length > 30) {
                if (strOutput.IndexOf("Copy Failed") > 0) {
                    strError = "Destination is out of free space";
                    break;
                }
                strOutput = strOutput.Replace("ok", "").Trim();
                strOutput = Common.GetStringAfter(strOutput, "k", 2).Trim();
                strOutput = Common.GetStringBefore(strOutput, "k").Trim();
                int intCompletedKb = Convert.ToInt32(Common.GetStringBefore(strOutput, "/"));
                AppStart.frmProgressBar.Invoke((MethodInvoker)(() => {
                    // The value is clamped because setting Value above Maximum throws.
                    if (intCompletedKb > AppStart.frmProgressBar.objProgressBar.Maximum) {
                        AppStart.frmProgressBar.objProgressBar.Value = AppStart.frmProgressBar.objProgressBar.Maximum;
                    } else {
                        AppStart.frmProgressBar.objProgressBar.Value = intCompletedKb;
                    }
                }));
            }
        }
        // Joining makes sure the output file is complete and closed before the final check reads
        // it.
        objOutputThread.Join();

        // Success is judged only by the output ending in "ok". On failure, Retry runs this method
        // again with the same paths, while Cancel ends the process with code 0.
        if (!Common.GetStringFromLockedFile(strAppOutputFile, true).Trim().EndsWith("ok")) {
            DialogResult objDialogResult = System.Windows.Forms.MessageBox.Show("Cannot copy " + objSourceFile.Name + " to " + strDestination + ".  " + strError, "Error Copying File", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
            if (objDialogResult == DialogResult.Retry) {
                TransferFile(strSource, strDestination);
            }else{
                Environment.Exit(0);
            }
        }else{
            AppStart.frmProgressBar.Invoke((MethodInvoker)(() => AppStart.frmProgressBar.objProgressBar.Value = AppStart.frmProgressBar.objProgressBar.Maximum));
            Thread.Sleep(30);
            // In move mode, the source is deleted only after a successful copy.
            if (blnMoveMode) {
                System.IO.File.Delete(strSource);
            }
        }
        System.IO.File.Delete(strAppOutputFile);
    }
}
