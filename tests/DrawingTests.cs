/*
 * Each test writes an input file with FRAME_RATE 50 put in front of its own lines, plus reset and
 * memory instruction files, then runs asid.exe and reads back the x.asid picture. Times are turned
 * into pixels with the -res value. With -s:8000 and -res:0.1, pixel x stands for 8000 + 10x us.
 * Without -s, x is the time multiplied by the resolution.
 */
using System.Drawing;
using Xunit;

/// <summary>Drawing in a window that does not start at 0, and elements narrower than a pixel.</summary>
public class DrawingTests
{
    /// <summary>
    /// Fails the test unless asid.exe exits with 0; the picture is always read from x.asid in the
    /// same folder.
    /// </summary>
    static Bitmap Draw(string inp, string rst, string mem, out string text, params string[] args)
    {
        string dir = Asid.Folder("x.inp", "def FRAME_RATE 50\n" + inp, "x.rst", rst, "x.mem", mem);
        Assert.Equal(0, Asid.Run(dir, out text, args));
        return Asid.Picture(dir);
    }

    [Fact]
    public void LampWaveformFollowsTheWindowStart()
    {
        string text;
        // From 8000 to 16000 us the lamp falls from 1.5, three quarters of the height, to 0.5.
        using (Bitmap b = Draw("lampdraw 0 1\nlampdraw 8000 1.5\nlampdraw 16000 0.5\n", "", "", out text,
            "-s:8000", "-e:16000", "-res:0.1", "x.inp"))
        {
            // The window is (16000 − 8000) × 0.1 = 800 pixels wide, so pixels 1 and 798 lie just
            // inside its two ends.
            Assert.True(Asid.Is(b, 1, b.Height / 4, Color.Yellow));
            Assert.True(Asid.Is(b, 798, b.Height * 3 / 4, Color.Yellow));
        }
    }

    [Fact]
    public void LastIlluminationBandEndsAtTheWindowEnd()
    {
        string text;
        using (Bitmap b = Draw("illumdraw RED 255 0 0\nillumdraw GREEN 0 255 0\nillumaux RED 0\nillumaux GREEN 1\n",
            "smsk 2\nrht 5000\nsmsk 1\nnop 12000\nrst 14000\n", "", out text,
            "-s:8000", "-e:16000", "-res:0.1", "x.inp"))
        {
            // smsk 1 at 12000 us turns the band red from pixel 400. Pixel 399 (11990 us) still
            // shows the green band, lit by smsk 2 at 5000 us, before the window. Pixel 799 shows
            // the red lasting past rst 14000 to the window end.
            Assert.True(Asid.Is(b, 399, 20, Color.Lime));
            Assert.True(Asid.Is(b, 450, 20, Color.Red));
            Assert.True(Asid.Is(b, 799, 20, Color.Red));
        }
        // Lit before the window and never turned off: the band fills the whole window.
        using (Bitmap b = Draw("illumdraw RED 255 0 0\nillumaux RED 0\n", "smsk 1\nrst 1000\n", "", out text,
            "-s:8000", "-e:16000", "-res:0.1", "x.inp"))
            Assert.True(Asid.Is(b, 1, 20, Color.Red));
    }

    [Fact]
    public void LoadsNarrowerThanAPixelAreOnePixelWide()
    {
        string text;
        using (Bitmap b = Draw("def GROUP_LOAD_TIME 40\n", "", "ldb 4000,0,2\nld 12000,0\n", out text, "-res:0.01", "x.inp"))
        {
            // At 0.01 px/us a 40 us load is 0.4 pixel, so it is widened with this message. The
            // load at 4000 us lands at pixel 40 and the full load at 12000 us at pixel 120.
            Assert.Contains("Defaulting group load to exactly one pixel.", text);
            Assert.True(Asid.Is(b, 40, 48, Color.SeaGreen));
            Assert.True(Asid.Is(b, 120, 23, Color.Lime));
        }
    }

    [Fact]
    public void GroupResetsNarrowerThanAPixelAreOnePixelWide()
    {
        string text;
        using (Bitmap b = Draw("def RESET_SEQUENCE_TIME 20\n", "rstb 8000,1\n", "", out text, "-res:0.01", "x.inp"))
        {
            // 20 us is 0.2 pixel here; the second picture shows that without a RESET_SEQUENCE_TIME
            // definition the same reset leaves pixel 80 black.
            Assert.Contains("Defaulting group reset to exactly one pixel.", text);
            Assert.True(Asid.Is(b, 80, 3, Color.FromArgb(255, 128, 0)));
        }
        using (Bitmap b = Draw("", "rstb 8000,1\n", "", out text, "-res:0.01", "x.inp"))
            Assert.True(Asid.Is(b, 80, 3, Color.Black));
    }

    [Fact]
    public void GroupResetsAndLoadsWithClearAddRows()
    {
        string text;
        using (Bitmap b = Draw("def RESET_SEQUENCE_TIME 1000\ndef GROUP_LOAD_TIME 1000\ndef FC_RESET_SEQUENCE_TIME 1000\n",
            "rstb 1000,3\nrxtb 9000,5\n", "ldbc 5000,0,4\n", out text, "-res:0.01", "x.inp"))
        {
            // Each 1000 us element is 10 pixels wide at 0.01 px/us, so x 18, 58 and 98 fall inside
            // the elements starting at 1000, 5000 and 9000 us. The three y values lie in the rows
            // for groups 3, 4 and 5.
            Assert.True(Asid.Is(b, 18, 55, Color.FromArgb(255, 128, 0)));
            Assert.True(Asid.Is(b, 58, 95, Color.DarkGreen));
            Assert.True(Asid.Is(b, 98, 105, Color.FromArgb(255, 128, 0)));
        }
    }
}
