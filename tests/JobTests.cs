/*
 * Runs asid.exe once for each job: the usage text, drawing, window options, reversed colors,
 * renamed instruction files, include lookup and input errors. Each test checks the exit code, the
 * printed text or pixels of the x.asid picture. Most cases share Inp, where a 50 us reset or load
 * spans 200 pixels at the default resolution.
 */
using System.Drawing;
using System.IO;
using Xunit;

/// <summary>One test for each job of the program, run as a user runs asid.exe.</summary>
public class JobTests
{
    // One frame is 1000 us, 4000 pixels at the default 4 px/us; each group row is 25 pixels.
    public const string Inp = "def FRAME_RATE 1000\ndef RESET_SEQUENCE_TIME 50\ndef GROUP_LOAD_TIME 50\n";
    /// <summary>
    /// The color group resets are drawn in, in these pictures.
    /// </summary>
    static readonly Color Orange = Color.FromArgb(255, 128, 0);

    [Fact]
    public void Usage()
    {
        string text;
        // With no arguments, or with --help, the usage text is printed and the exit code is 0.
        Assert.Equal(0, Asid.Run(Asid.Folder(), out text));
        Assert.Contains("Usage: asid.exe [options] <*.inp>", text);
        Assert.Equal(0, Asid.Run(Asid.Folder(), out text, "--help", "x.inp"));
        Assert.Contains("Usage: asid.exe [options] <*.inp>", text);
    }

    [Fact]
    public void DrawsOneFrameFromTheFrameRate()
    {
        string dir = Asid.Folder("x.inp", Inp, "x.rst", "rstb 100,1\n", "x.mem", "ldb 500,0,2\n");
        string text;
        Assert.Equal(0, Asid.Run(dir, out text, "x.inp"));
        using (Bitmap b = Asid.Picture(dir))
        {
            // rstb 100,1 spans pixels 400 to 600 in group 1's row, so x 595 is orange and x 395 is
            // still black. ldb 500,0,2 spans pixels 2000 to 2200 in group 2's row.
            Assert.Equal(4000, b.Width);
            Assert.True(Asid.Is(b, 595, 12, Orange));
            Assert.True(Asid.Is(b, 2195, 47, Color.SeaGreen));
            Assert.True(Asid.Is(b, 395, 12, Color.Black));
        }
    }

    [Fact]
    public void WindowAndResolution()
    {
        string dir = Asid.Folder("x.inp", Inp, "x.rst", "rstb 400,1\n", "x.mem", "");
        string text;
        // The 500 us window at 2 px/us is 1000 pixels wide. The reset at 400 us starts at (400 −
        // 200) × 2 = 400 and lasts 100 pixels, up to 500.
        Assert.Equal(0, Asid.Run(dir, out text, "-s:200", "-e:700", "-res:2", "x.inp"));
        using (Bitmap b = Asid.Picture(dir))
        {
            Assert.Equal(1000, b.Width);
            Assert.True(Asid.Is(b, 495, 12, Orange));
            Assert.True(Asid.Is(b, 395, 12, Color.Black));
        }
    }

    [Fact]
    public void ReversedBlackAndWhite()
    {
        string dir = Asid.Folder("x.inp", Inp, "x.rst", "rstb 100,1\n", "x.mem", "");
        string text;
        Assert.Equal(0, Asid.Run(dir, out text, "-revbw", "x.inp"));
        using (Bitmap b = Asid.Picture(dir))
        {
            // With -revbw the empty background at x 10 is white instead of black, while the reset
            // stays orange.
            Assert.True(Asid.Is(b, 10, 12, Color.White));
            Assert.True(Asid.Is(b, 595, 12, Orange));
        }
    }

    [Fact]
    public void MemoryAndResetFilesUnderAnotherName()
    {
        string dir = Asid.Folder("x.inp", Inp, "f.rst", "rstb 100,1\n", "f.mem", "");
        string text;
        // The folder has no x.rst or x.mem, and a missing one is an error, so a 0 exit shows that
        // f.rst and f.mem were read.
        Assert.Equal(0, Asid.Run(dir, out text, "-memrst:f", "x.inp"));
        using (Bitmap b = Asid.Picture(dir))
            Assert.True(Asid.Is(b, 595, 12, Orange));
    }

    [Fact]
    public void IncludesFromTheCurrentFolderOrTheInputsFolder()
    {
        string dir = Asid.Folder("defs.inc", "def FRAME_RATE 500\n", "sub/defs.inc", "def FRAME_RATE 1000\n",
            "sub/x.inp", "#include defs.inc\n#include gone.inc\n", "sub/x.rst", "", "sub/x.mem", "");
        string text;
        // Without -rel2inp, defs.inc is taken from the current folder: FRAME_RATE 500 gives a 2000
        // us frame, or 8000 pixels, and gone.inc is reported under the current folder. With
        // -rel2inp, sub/defs.inc gives 1000 us and 4000 pixels. The picture is written next to the
        // input as sub/x.asid.
        Assert.Equal(0, Asid.Run(dir, out text, "sub/x.inp"));
        Assert.Contains("WARNING: Include file not found. Ignoring. (" + Path.Combine(dir, "gone.inc") + ")", text);
        using (Bitmap b = Asid.Picture(dir, "sub/x.asid"))
            Assert.Equal(8000, b.Width);
        Assert.Equal(0, Asid.Run(dir, out text, "-rel2inp", "sub/x.inp"));
        using (Bitmap b = Asid.Picture(dir, "sub/x.asid"))
            Assert.Equal(4000, b.Width);
    }

    [Theory]
    [InlineData("x.txt", "", Inp, "", "ERROR: Input file not specified.", 1)]
    [InlineData("x.inp", "x.inp", Inp, "", "ERROR: File not found. (x.inp)", 1)]
    [InlineData("x.inp", "x.rst", Inp, "", "ERROR: File not found. (x.rst)", 1)]
    [InlineData("x.inp", "x.mem", Inp, "", "ERROR: File not found. (x.mem)", 1)]
    [InlineData("x.inp", "", Inp, "jump 5\n", "WARNING: Could not parse instruction. Ignoring... (jump 5)", 0)]
    [InlineData("-bogus x.inp", "", Inp, "", "WARNING: Unrecognized option. (-bogus)", 0)]
    [InlineData("x.inp", "", "def CLEAR_TIME 5\n", "", "ERROR: Cannot deduce drawing time. Frame rate not specified.", 1)]
    [InlineData("x.inp", "", "seq R 0 B0 hang\n", "", "ERROR: Definition not found. (FRAME_RATE).", 1)]
    public void InputChecks(string args, string missing, string inp, string mem, string message, int code)
    {
        string dir = Asid.Folder("x.inp", inp, "x.rst", "", "x.mem", mem);
        // missing names a file to delete after the folder is written, so the error for that file
        // can be checked. args is one string, but Run joins it into the command line, so "-bogus
        // x.inp" arrives as two arguments.
        if (missing != "")
            File.Delete(Path.Combine(dir, missing));
        string text;
        Assert.Equal(code, Asid.Run(dir, out text, args));
        Assert.Contains(message, text);
    }
}
