/*
 * Exercises the static helpers of Common inside a fresh temporary folder per test: string slicing
 * and trimming, array building, folder listing and cleanup, renaming and running files, text
 * search, and form control helpers. The constructor creates the folder and Dispose removes it, so
 * files written through Make land inside it and vanish afterwards. Paths go in with backslashes,
 * while the expected listings use forward slashes, since that is what the helpers return.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using FunctionLibrary;
using Xunit;

/// <summary>
/// FunctionLibrary.Common, called with backslash paths as the program calls it (run under
/// MONO_IOMAP=all, where Mono joins listed paths with "/").
/// </summary>
public class CommonTests : IDisposable
{
    /// <summary>
    /// A unique name under the temp path, with every '/' turned into '\' so all paths built from it
    /// stay in the backslash form; xUnit creates a new instance per test, so each test gets its own
    /// folder.
    /// </summary>
    readonly string Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")).Replace('/', '\\');

    public CommonTests() { Directory.CreateDirectory(Dir); }

    /// <summary>
    /// Recursive, so whatever a failing assertion left behind is removed as well.
    /// </summary>
    public void Dispose() { Directory.Delete(Dir, true); }

    string Make(string relative, string text = "")
    {
        // Joined by hand with a backslash rather than Path.Combine, keeping the form the helpers
        // receive; the parent folder is created first so nested names such as a\b\y.log can be
        // written.
        string path = Dir + "\\" + relative;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Ordinal ordering, so the expectations do not depend on the order in which the helpers list
    /// entries.
    /// </summary>
    static string[] Sorted(string[] ary) { return ary.OrderBy(s => s, StringComparer.Ordinal).ToArray(); }

    [Fact]
    public void LowestCommonDirectoryEndsWithBackslash()
    {
        // The result is the shared leading folder with a trailing backslash: C:\a\b\x.txt and
        // C:\a\c\y.txt share C:\a\, and a single path gives its own folder.
        Assert.Equal(@"C:\a\", Common.GetLowestCommonDirectory(new[] { @"C:\a\b\x.txt", @"C:\a\c\y.txt" }));
        Assert.Equal(@"\tmp\docs\", Common.GetLowestCommonDirectory(new[] { @"\tmp\docs\a.txt", @"\tmp\docs\pics", @"\tmp\docs\sub\b.txt" }));
        Assert.Equal(@"\tmp\docs\", Common.GetLowestCommonDirectory(new[] { @"\tmp\docs\a.txt" }));
    }

    [Fact]
    public void PositionalStringAfterAndBefore()
    {
        Assert.Equal(@"b\c.txt", Common.GetStringAfter(@"C:\a\b\c.txt", @"\", 2));
        Assert.Equal("", Common.GetStringAfter(@"C:\a", @"\", 3));
        // The progress parse: the last token that ends in "k".
        Assert.Equal(" 3/5k", Common.GetStringAfter("1/5k 2/5k 3/5k", "k", 2));
        // The same count keeps C:\a before the second backslash, but here a count past the last
        // occurrence returns the whole string, while a count of zero gives an empty string.
        Assert.Equal(@"C:\a", Common.GetStringBefore(@"C:\a\b\c.txt", @"\", 2));
        Assert.Equal(@"C:\a", Common.GetStringBefore(@"C:\a", @"\", 5));
        Assert.Equal("", Common.GetStringBefore(@"C:\a", @"\", 0));
    }

    [Fact]
    public void FilesRelativeIncludeRootKeepTheFolderName()
    {
        Make(@"pics\x.jpg");
        Make(@"pics\sub\y.txt");
        // The folder's own name leads each relative path, and the parts are joined with '/'; a
        // missing folder yields an empty array rather than an exception.
        Assert.Equal(new[] { "pics/sub/y.txt", "pics/x.jpg" }, Sorted(Common.GetFilesRelativeIncludeRoot(Dir + @"\pics")));
        Assert.Empty(Common.GetFilesRelativeIncludeRoot(Dir + @"\none"));
    }

    [Fact]
    public void TrimStringEndRemovesOneTrailingCopy()
    {
        // Only one trailing copy goes: \a\\ keeps one backslash, and a string without the suffix
        // or an empty SubStr comes back unchanged.
        Assert.Equal(@"\My Documents", Common.TrimStringEnd(@"\My Documents\", @"\"));
        Assert.Equal(@"\a\", Common.TrimStringEnd(@"\a\\", @"\"));
        Assert.Equal(@"\a", Common.TrimStringEnd(@"\a", @"\"));
        Assert.Equal(@"\a\", Common.TrimStringEnd(@"\a\", ""));
        // Not found must not pass for a match when Str is one character shorter than SubStr.
        Assert.Equal("", Common.TrimStringEnd("", @"\"));
        // A string that is exactly the piece trims to an empty string.
        Assert.Equal("", Common.TrimString("x", "x"));
    }

    [Fact]
    public void ExpandStringArrayAppendsAndLeavesInputs()
    {
        string[] first = { "a" };
        // Accepts an array or a single string and returns a new array; the last assertion checks
        // that first was not grown in place.
        Assert.Equal(new[] { "a", "b", "c" }, Common.ExpandStringArray(first, new[] { "b", "c" }));
        Assert.Equal(new[] { "a", "d" }, Common.ExpandStringArray(first, "d"));
        Assert.Equal(new[] { "a" }, first);
    }

    [Fact]
    public void StringPieces()
    {
        // Without a count the cut is at the last backslash, and a missing separator gives an empty
        // string on either side.
        Assert.Equal("b.txt", Common.GetStringAfter(@"C:\a\b.txt", @"\"));
        Assert.Equal("", Common.GetStringAfter("abc", @"\"));
        Assert.Equal(@"C:\a", Common.GetStringBefore(@"C:\a\b.txt", @"\"));
        Assert.Equal("", Common.GetStringBefore("abc", @"\"));
        Assert.Equal("ab", Common.TrimString("xabx", "x"));
        // Only a leading copy is removed, and a string that does not start with the piece is left
        // as it is.
        Assert.Equal("abx", Common.TrimStringBegin("xabx", "x"));
        Assert.Equal("xab", Common.TrimStringBegin("xab", "a"));
        // Counting does not overlap: aaa holds one aa, and an empty piece counts zero.
        Assert.Equal(1, Common.GetNumberOfOccurances("aaa", "aa"));
        Assert.Equal(3, Common.GetNumberOfOccurances(@"\a\b\c", @"\"));
        Assert.Equal(0, Common.GetNumberOfOccurances("abc", ""));
    }

    [Fact]
    public void ReverseStringArrayBuildsANewArray()
    {
        string[] ary = { "a", "b", "c" };
        Assert.Equal(new[] { "c", "b", "a" }, Common.ReverseStringArray(ary));
        // The input keeps its order, so the reversal was written into a new array.
        Assert.Equal(new[] { "a", "b", "c" }, ary);
    }

    [Fact]
    public void Listing()
    {
        Make("top.txt");
        Make(@"a\x.txt");
        Make(@"a\b\y.log");
        // Only the top level is listed, joined with '/' to the backslash Dir, as the expected Dir
        // + "/top.txt" shows.
        Assert.Equal(Dir + "/top.txt", Common.GetFiles(Dir)[0]);
        // Relative paths start with '/' and reach into subfolders.
        Assert.Equal(new[] { "/a/b/y.log", "/a/x.txt", "/top.txt" }, Sorted(Common.GetFilesRelative(Dir)));
        Assert.Empty(Common.GetFiles(Dir + @"\none"));
        Assert.Equal(new[] { Dir + "/a" }, Common.GetDirectories(Dir, false));
        // Not sorted on purpose: the recursive listing puts the deeper a/b before its parent a.
        Assert.Equal(new[] { Dir + "/a/b", Dir + "/a" }, Common.GetDirectories(Dir, true));
        Assert.Empty(Common.GetDirectories(Dir + @"\none", true));
    }

    [Fact]
    public void EmptyFolders()
    {
        Make(@"full\x.txt");
        Directory.CreateDirectory(Dir + @"\empty\inner");
        Directory.CreateDirectory(Dir + @"\!keep");
        Assert.False(Common.IsDirectoryEmpty(Dir + @"\full"));
        // A folder that is empty, or that does not exist, counts as empty.
        Assert.True(Common.IsDirectoryEmpty(Dir + @"\!keep"));
        Assert.True(Common.IsDirectoryEmpty(Dir + @"\none"));

        // Not recursive: only children already empty go, so "empty" keeps its empty "inner".
        Assert.True(Common.DeleteEmptyDirectories(Dir, false, false));
        Assert.True(Directory.Exists(Dir + @"\empty\inner"));
        // With both flags false, a folder named !keep is removed like any other.
        Assert.False(Directory.Exists(Dir + @"\!keep"));

        // The default call clears the nested chain too, removing empty together with inner, so
        // only full stays.
        Assert.True(Common.DeleteEmptyDirectories(Dir));
        Assert.Equal(new[] { Dir + "/full" }, Directory.GetDirectories(Dir));
        // A missing folder returns false.
        Assert.False(Common.DeleteEmptyDirectories(Dir + @"\none"));
    }

    [Fact]
    public void ListedPathsGiveTheirLastPart()
    {
        string src = Dir + @"\src";
        Make(@"src\top.txt");
        Make(@"src\a\x.txt");
        Make(@"src\a\b\y.log");
        Directory.CreateDirectory(src + @"\!keep");
        Directory.CreateDirectory(src + @"\empty\inner");
        // Files of all subfolders are listed by their last part only.
        Assert.Equal(new[] { "top.txt", "x.txt", "y.log" }, Sorted(Common.GetFileNames(src)));

        // With both flags set, the !keep folder survives, while the empty chain still goes in one
        // call.
        Assert.True(Common.DeleteEmptyDirectories(src, true, true));
        Assert.True(Directory.Exists(src + @"\!keep"));
        Assert.False(Directory.Exists(src + @"\empty"));

        // The files of the folder and of all its subfolders are copied, all into the one folder.
        Assert.True(Common.CopyFilesWithoutStructure(src, Dir + @"\dst"));
        // dst was never created by the test, so the copy makes it.
        Assert.Equal(new[] { "top.txt", "x.txt", "y.log" }, Sorted(Common.GetFileNames(Dir + @"\dst")));
    }

    [Fact]
    public void FileOperations()
    {
        string photo = Make("photo.jpg", "p");
        string text = Make("b.txt", "b");
        string taken = Make("2.png", "t");
        string other = Make("c.png", "c");
        // Each file is renamed to its index in the list with its extension kept: photo.jpg becomes
        // 0.jpg and b.txt becomes 1.txt, while c.png would become 2.png.
        Common.RenameFiles(new[] { photo, text, other });
        Assert.Equal("p", File.ReadAllText(Dir + @"\0.jpg"));
        Assert.Equal("b", File.ReadAllText(Dir + @"\1.txt"));
        // The target exists, so the file stays.
        Assert.Equal("t", File.ReadAllText(taken));
        // c.png keeps its name because 2.png is already taken.
        Assert.Equal("c", File.ReadAllText(other));

        // RunFile returns false for a missing program; for one that exists it may return before
        // the program is done, so the marker file is polled for up to 100 × 50 ms.
        Assert.False(Common.RunFile(Dir + @"\none", ""));
        Assert.True(Common.RunFile("/bin/touch", Dir.Replace('\\', '/') + "/ran"));
        for (int i = 0; i < 100 && !File.Exists(Dir + @"\ran"); i++)
            Thread.Sleep(50);
        Assert.True(File.Exists(Dir + @"\ran"));
    }

    [Fact]
    public void Text()
    {
        string a = Make(@"in\a.txt", "one\nsize=4 two\nsize=5\n");
        Make(@"in\b.txt", "none\n");
        Make(@"in\c.txt", "x size=6\n");
        // The whole first line that contains the text is returned, so size=4 two wins over the
        // later size=5; absent text gives an empty string.
        Assert.Equal("size=4 two", Common.StringExtract(a, "size="));
        Assert.Equal("", Common.StringExtract(a, "absent"));
        // Both calls have let go of the file.
        File.Open(a, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();

        // Every file in the folder is searched and its first matching line is written to
        // found.txt; b.txt adds nothing, and a.txt adds only its first match.
        Common.SearchFilesForString(Dir + @"\in", Dir + @"\found.txt", "size=");
        Assert.Equal(new[] { "size=4 two", "x size=6" }, Sorted(File.ReadAllLines(Dir + @"\found.txt")));

        // Read while a writer holds the file open, as TransferFile does with Cecopy's output.
        string locked = Dir + @"\out.txt";
        // Sharing ReadWrite and Delete, with a one-byte buffer, puts the bytes on disk while the
        // handle stays open, so the reader meets a file still in use.
        using (FileStream writer = new FileStream(locked, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete, 1))
        {
            writer.Write(new byte[] { 0x6f, 0x6b }, 0, 2);
            writer.Flush();
            // With false, the COPY file beside the original is left behind; with true, it is
            // deleted after reading.
            Assert.Equal("ok", Common.GetStringFromLockedFile(locked, false));
            Assert.True(File.Exists(locked + "COPY"));
            Assert.Equal("ok", Common.GetStringFromLockedFile(locked, true));
            Assert.False(File.Exists(locked + "COPY"));
        }
        // A missing file gives an empty string.
        Assert.Equal("", Common.GetStringFromLockedFile(Dir + @"\none", true));
    }

    [Fact]
    public void FormControls()
    {
        Panel panel = new Panel();
        RadioButton first = new RadioButton { Text = "First" };
        RadioButton second = new RadioButton { Text = "Second" };
        panel.Controls.Add(new Label { Text = "Second" });
        panel.Controls.Add(first);
        panel.Controls.Add(second);
        // Matching is by text on radio buttons only, so the Label with the same text is passed
        // over and the second button is checked.
        Assert.True(Common.CheckRadioButton(panel.Controls, "Second"));
        Assert.True(second.Checked);
        Assert.False(Common.CheckRadioButton(panel.Controls, "Third"));
        // The name is the button's Text.
        Assert.Equal("First", Common.GetRadioButtonName(first));

        CheckedListBox list = new CheckedListBox();
        list.Items.AddRange(new object[] { "a", "b", "c" });
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<L><I v='a'/><I v='c'/><I v='z'/></L>");
        // Each attribute value the XPath selects checks the item with that text; z has no item and
        // is ignored, and b stays unchecked.
        Common.SelectItemsInCheckedListBox(list, doc, "/L/I/@v");
        Assert.True(Common.IsItemChecked(list, "a"));
        Assert.False(Common.IsItemChecked(list, "b"));
        Assert.True(Common.IsItemChecked(list, "c"));
    }
}
