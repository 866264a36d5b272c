/*
 * Drives the built program end to end: each test writes seeded random files under Docs and starts
 * the program with MONO_IOMAP, a device folder and a registry path in its environment. It answers
 * the program's windows through xdotool, then checks the exit code and the bytes that arrive under
 * the device folder. Tries gives every scenario a clean temp folder and up to three attempts, and
 * Dispose kills leftover processes. Unlicensed runs get an empty registry under Temp, while
 * licensed runs share one registry that StoreLicence writes once, on first use of the Lazy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Win32;
using Xunit;

// The program's tests share /RAPI.DLL and the display, and the form control tests the display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The program's jobs, each started through stubs/start as its users start it, under the display
/// of the test run, with dialogs answered by xdotool.
/// </summary>
public class ProgramTests : IDisposable
{
    /// <summary>
    /// The folder one level above this source file, found through CallerFilePath when compiling.
    /// </summary>
    static readonly string Root = RootOf();
    /// <summary>
    /// Created only when a licensed test first asks for it, then shared by all of them.
    /// </summary>
    static readonly Lazy<string> Licensed = new Lazy<string>(StoreLicence);
    readonly string Temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Every process started by Run, kept so Dispose can kill any that still run after a failed
    /// assertion.
    /// </summary>
    readonly List<Process> Started = new List<Process>();
    /// <summary>
    /// Passed as DEVICE_DIR; whether it exists tells a test if anything was copied at all.
    /// </summary>
    string Device { get { return Path.Combine(Temp, "device"); } }
    string Docs { get { return Path.Combine(Temp, "docs"); } }

    public void Dispose()
    {
        foreach (Process p in Started)
            if (!p.HasExited)
                p.Kill();
        if (Directory.Exists(Temp))
            Directory.Delete(Temp, true);
    }

    /// <summary>
    /// Runs a job's scenario from a clean start, up to three times. The program opens its dialogs
    /// from its copy thread, and under Mono that now and then loses a click or stops the program
    /// (seen here: BadWindow errors, a GDI+ error in painting a label, a malloc abort). A broken
    /// job fails every time.
    /// </summary>
    void Tries(Action scenario)
    {
        for (int i = 1; ; i++)
        {
            // Dispose at the start of each try kills the previous attempt's processes and deletes
            // its files; Docs is then recreated empty.
            Dispose();
            Directory.CreateDirectory(Docs);
            // The filter catches failures of the first two tries only; on the third the exception
            // propagates and fails the test.
            try
            {
                scenario();
                return;
            }
            catch (Exception) when (i < 3)
            {
            }
        }
    }

    static string RootOf([CallerFilePath] string file = "") { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..")); }

    /// <summary>
    /// The test's own call stores the licence key, in a registry of its own that only licensed
    /// runs are pointed at. Mono reads MONO_REGISTRY_PATH at the first registry call.
    /// </summary>
    static string StoreLicence()
    {
        string registry = Path.Combine(Path.GetTempPath(), "licensed-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
        AppStart.SetupApp();
        AppStart.SetValue_HKLM(AppStart.strAppRegPath, "LicenseKey", AppStart.strLicenseKey);
        // Flush writes the key to disk so the separate program process can read it.
        Registry.LocalMachine.OpenSubKey(AppStart.strAppRegPath).Flush();
        return registry;
    }

    string Doc(string relative, int size)
    {
        string path = Path.Combine(Docs, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        byte[] data = new byte[size];
        // Seeding with the size gives the same content on every run and different content for
        // different sizes.
        new Random(size).NextBytes(data);
        File.WriteAllBytes(path, data);
        // Returned with backslashes, the form the program gets on its command line; tests turn it
        // back to '/' to read the file themselves.
        return path.Replace('/', '\\');
    }

    Process Start(string registry, params string[] args) { return Run(Path.Combine(Root, "stubs", "start"), registry, args); }

    Process Run(string program, string registry, params string[] args)
    {
        // Each argument is wrapped in double quotes, so paths with spaces such as \My Documents
        // arrive as one argument.
        ProcessStartInfo info = new ProcessStartInfo(program, "\"" + string.Join("\" \"", args) + "\"");
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        info.EnvironmentVariables["DEVICE_DIR"] = Device;
        // null selects the registry under Temp, which holds no licence.
        info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry ?? Path.Combine(Temp, "registry");
        Process p = Process.Start(info);
        Started.Add(p);
        return p;
    }

    static string Xdo(string args)
    {
        Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true });
        // Waits at most 30 s, killing xdotool if it hangs, and returns the trimmed output, such as
        // the window id of a search.
        if (!p.WaitForExit(30000))
            p.Kill();
        return p.StandardOutput.ReadToEnd().Trim();
    }

    /// <summary>The first shown window named by the pattern; waits at most 15 seconds for it.</summary>
    static string Find(string pattern)
    {
        string window = "";
        // 75 tries at 200 ms make the 15 second limit; only the first id found is used.
        for (int i = 0; i < 75 && window == ""; i++)
        {
            // A search fails now and then while windows come and go, so it is asked again.
            Thread.Sleep(200);
            window = Xdo("search --onlyvisible --name \"" + pattern + "\"").Split('\n')[0];
        }
        Assert.True(window != "", "no window " + pattern);
        // A dialog that has just been shown may still be placed: wait until it stays where it is.
        string geometry = "";
        // The condition compares the previous geometry with a fresh reading and stores it, so the
        // loop stops once two readings 300 ms apart agree, or after 20.
        for (int i = 0; i < 20 && geometry != (geometry = Xdo("getwindowgeometry " + window)); i++)
            Thread.Sleep(300);
        return window;
    }

    /// <summary>
    /// Clicks 5 pixels in from the window's top left corner.
    /// </summary>
    static void Click(string pattern) { Xdo("mousemove --window " + Find(pattern) + " 5 5 click 1"); }

    static void Answer(string title)
    {
        Xdo("windowfocus " + Find(title) + " key Return");
    }

    /// <summary>Clicks into the unlock dialog's text box, sends it the keys, then presses Ok.</summary>
    static void Enter(string keys)
    {
        Xdo("mousemove --window " + Find("^Smartphone File Copy - UNLOCK$") + " 30 85 click 1");
        // End moves the caret past any text already there, so the keys are appended.
        Xdo("key End");
        Xdo(keys);
        Thread.Sleep(600);
        Click("^Ok$");
    }

    static void Trial()
    {
        Click("^Trial$");
        // The trial number appears as the title of a window made only of digits; that title is
        // read and typed into the unlock box.
        Enter("type --delay 60 " + Xdo("getwindowname " + Find("^[0-9]+$")));
    }

    static void Ends(Process p, int status)
    {
        Assert.True(p.WaitForExit(30000), "still running");
        Assert.Equal(status, p.ExitCode);
    }

    void Same(string source, string onDevice)
    {
        // The source is read through its '/' form and compared byte for byte with its copy under
        // the device folder.
        Assert.Equal(File.ReadAllBytes(source.Replace('\\', '/')), File.ReadAllBytes(Path.Combine(Device, onDevice)));
    }

    [Fact]
    public void FewerThanThreeArgumentsEndWithZero()
    {
        Tries(() =>
        {
            // Only two arguments: the program shows its error and exits with 0.
            Process p = Start(null, @"\My Documents", "COPY");
            Answer("^Application Error$");
            Ends(p, 0);
        });
    }

    [Fact]
    public void MissingRapiEndsWithZero()
    {
        Tries(() =>
        {
            // The library is moved to a unique name and moved back in finally, even when an
            // assertion fails.
            string aside = "/RAPI.DLL." + Guid.NewGuid().ToString("N");
            bool present = File.Exists("/RAPI.DLL");
            if (present)
                File.Move("/RAPI.DLL", aside);
            try
            {
                // Runs the built program directly under mono with the licensed registry, so no
                // unlock dialog comes before the error.
                Process p = Run("mono", Licensed.Value, Path.Combine(Root, "src/bin/Debug/net48/Program.exe"), @"\My Documents", "COPY", Doc("a.txt", 10));
                Answer("^Application Error$");
                Ends(p, 0);
                Assert.False(Directory.Exists(Device));
            }
            finally
            {
                if (present)
                    File.Move(aside, "/RAPI.DLL");
            }
        });
    }

    [Fact]
    public void CopyTypesTheTrialNumberForEachFile()
    {
        Tries(() =>
        {
            string a = Doc("a.txt", 3000), b = Doc("b.txt", 20), x = Doc(@"pics\x.jpg", 5000), y = Doc(@"pics\sub\y.txt", 7);
            // The pics folder is expanded to its files, giving four items in all, and its name is
            // kept under the target.
            Process p = Start(null, @"\My Documents", "COPY", a, b, Docs.Replace('/', '\\') + @"\pics");
            Find("^Copying 1 of 4$");
            Find(@"^a\.txt$");
            // Each dot in the pattern stands for a backslash of the target path.
            Find(@"^.My Documents.a\.txt$");
            // Without a licence, the trial number is asked for once per file, so there are four
            // rounds.
            for (int i = 0; i < 4; i++)
                Trial();
            // A finished run ends with 1, and COPY leaves its sources in place, as the last
            // assertion checks.
            Ends(p, 1);
            Same(a, "My Documents/a.txt");
            Same(b, "My Documents/b.txt");
            Same(x, "My Documents/pics/x.jpg");
            Same(y, "My Documents/pics/sub/y.txt");
            Assert.True(File.Exists(a.Replace('\\', '/')));
        });
    }

    [Fact]
    public void MoveDeletesEachSourceAfterItsCopy()
    {
        Tries(() =>
        {
            string big = Doc("big.bin", 400 * 1024 + 5), y = Doc(@"pics\y.txt", 9);
            byte[] bigData = File.ReadAllBytes(big.Replace('\\', '/')), yData = File.ReadAllBytes(y.Replace('\\', '/'));
            // Licensed, so no dialog interrupts the run; each source is expected gone after its
            // copy.
            Process p = Start(Licensed.Value, @"\Storage", "MOVE", big, Docs.Replace('/', '\\') + @"\pics");
            Find("^Moving 1 of 2$");
            Ends(p, 1);
            Assert.Equal(bigData, File.ReadAllBytes(Path.Combine(Device, "Storage/big.bin")));
            Assert.Equal(yData, File.ReadAllBytes(Path.Combine(Device, "Storage/pics/y.txt")));
            Assert.False(File.Exists(big.Replace('\\', '/')));
            Assert.False(File.Exists(y.Replace('\\', '/')));
        });
    }

    [Fact]
    public void FailedCopyOffersRetryAndCancel()
    {
        Tries(() =>
        {
            string a = Doc("a.txt", 2000);
            Directory.CreateDirectory(Device);
            // A file named Storage stands where the target folder must go, so the copy fails;
            // deleting it before Retry lets the second attempt succeed.
            File.WriteAllText(Path.Combine(Device, "Storage"), "a file where a folder is needed");
            Process p = Start(Licensed.Value, @"\Storage", "COPY", a);
            Find("^Error Copying File$");
            File.Delete(Path.Combine(Device, "Storage"));
            Click("^Retry$");
            Ends(p, 1);
            Same(a, "Storage/a.txt");

            // The same block under Other, but Cancel ends the run with 0, and the MOVE keeps its
            // source.
            File.WriteAllText(Path.Combine(Device, "Other"), "a file where a folder is needed");
            p = Start(Licensed.Value, @"\Other", "MOVE", a);
            Find("^Error Copying File$");
            Click("^Cancel$");
            Ends(p, 0);
            Assert.True(File.Exists(a.Replace('\\', '/')));
        });
    }

    [Fact]
    public void MissingItemsCopyNothing()
    {
        Tries(() =>
        {
            // Only the exit is checked, not its status; nothing was copied, so the device folder
            // never appears.
            Process p = Start(Licensed.Value, @"\Storage", "COPY", Docs.Replace('/', '\\') + @"\none.txt");
            Assert.True(p.WaitForExit(30000), "still running");
            Assert.False(Directory.Exists(Device));
        });
    }

    [Fact]
    public void TrialNeedsTheNumberShown()
    {
        Tries(() =>
        {
            string a = Doc("a.txt", 100);
            Process p = Start(null, @"\Storage", "COPY", a);
            Click("^Trial$");
            // The shown number with an extra 1 appended is refused with an error; BackSpace later
            // removes that digit and the second Ok is accepted.
            Enter("type --delay 60 " + Xdo("getwindowname " + Find("^[0-9]+$")) + "1");
            Answer(@"^Error\.\.\.$");
            Assert.False(File.Exists(Path.Combine(Device, "Storage/a.txt")));
            Enter("key BackSpace");
            Ends(p, 1);
            Same(a, "Storage/a.txt");
        });
    }

    [Fact]
    public void UnlockStoresTheKeyForLaterFilesAndRuns()
    {
        Tries(() =>
        {
            string a = Doc("a.txt", 100), b = Doc("b.txt", 200), c = Doc("c.txt", 300);
            // Fills strLicenseKey so the test can type the real key.
            AppStart.SetupApp();
            Process p = Start(null, @"\Storage", "COPY", a, b);
            Click("^Unlock$");
            // The key with an extra X is refused first; BackSpace then leaves the real key, and a
            // confirmation window follows.
            Enter("type --delay 60 " + AppStart.strLicenseKey + "X");
            Answer(@"^Error\.\.\.$");
            Enter("key BackSpace");
            Answer("^Smartphone File Copy$");
            Ends(p, 1);
            Same(a, "Storage/a.txt");
            Same(b, "Storage/b.txt");

            // No dialog is answered in this second run, so the key stored by the unlock must have
            // been read back from this test's registry.
            p = Start(null, @"\Storage", "COPY", c);
            Ends(p, 1);
            Same(c, "Storage/c.txt");
        });
    }

    [Fact]
    public void ExitEndsWithZero()
    {
        Tries(() =>
        {
            Process p = Start(null, @"\Storage", "COPY", Doc("a.txt", 100));
            Click("^Unlock$");
            // Exit in the unlock dialog ends with 0 before anything is copied.
            Click("^Exit$");
            Ends(p, 0);
            Assert.False(Directory.Exists(Device));
        });
    }

    [Fact]
    public void PurchaseLinkOpensTheSite()
    {
        Tries(() =>
        {
            Process p = Start(null, @"\Storage", "COPY", Doc("a.txt", 100));
            // The link's address is expected on the program's standard output, which is read once
            // the program has ended.
            Click(@"^www\.LanbeNo\.example$");
            Click("^Trial$");
            Click("^Exit$");
            Ends(p, 0);
            Assert.Equal("www.LanbeNo.example", p.StandardOutput.ReadToEnd().Trim());
        });
    }
}
