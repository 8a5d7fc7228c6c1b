/*
 * Checks the parsers directly through AsiInputFile, AsiMemoryInstructionFile,
 * AsiResetInstructionFile and AuxInstructionCollection. The rules covered are comment stripping,
 * include order, keyword forms, relative times, mask attachment and numbers read with a dot
 * decimal. Three tests run asid.exe instead, to check window deduction, latency shifts and option
 * errors. Memory files need Parse() before their instructions are read, while reset instructions
 * are read straight after construction.
 */
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

/// <summary>The parsing and ordering rules that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Writes x.inp and any extra name/text pairs, such as include files, into one new folder, then
    /// parses x.inp from there.
    /// </summary>
    static AsiInputFile Input(string text, params string[] more)
    {
        string[] files = new string[more.Length + 2];
        files[0] = "x.inp";
        files[1] = text;
        more.CopyTo(files, 2);
        return new AsiInputFile(Path.Combine(Asid.Folder(files), "x.inp"), true);
    }

    /// <summary>
    /// Writes one file named f in a new folder and returns its full path.
    /// </summary>
    static string Write(string text)
    {
        return Path.Combine(Asid.Folder("f", text), "f");
    }

    [Fact]
    public void FirstDefinitionWinsAcrossNestedIncludes()
    {
        // AA from the main file wins over a.inc's later AA 2, and b.inc, included from a.inc, is
        // still read.
        AsiInputFile f = Input("def AA 1\n#include a.inc\ndef BB 3\n",
            "a.inc", "def AA 2\n#include b.inc", "b.inc", "def CC 4");
        Assert.Equal(1, f.Parameters["AA"]);
        Assert.Equal(3, f.Parameters["BB"]);
        Assert.Equal(4, f.Parameters["CC"]);
    }

    [Fact]
    public void CommentsAreStripped()
    {
        // A line starting with '.' is skipped, and a lone '.' does not end the file. ';' drops the
        // rest of a line, and '//' lines are skipped even when indented.
        AsiInputFile f = Input(".def AA 1\ndef BB 2 ; def CC 3\n  // def DD 4\n//\ndef EE 5\n.\ndef FF 6\n");
        Assert.False(f.Parameters.ContainsKey("AA"));
        Assert.Equal(5, f.Parameters["EE"]);
        Assert.Equal(6, f.Parameters["FF"]);
        Assert.Equal(2, f.Parameters["BB"]);
        Assert.False(f.Parameters.ContainsKey("CC"));
        Assert.False(f.Parameters.ContainsKey("DD"));
    }

    [Fact]
    public void BitmapAndBitweightKeys()
    {
        // bitm and bitw are short forms, and keys join the color and bit with '-'. ReverseLookup
        // gives "?" for an unmapped value. A mapped bit without a bitweight gets 1.0, and a
        // bitweight alone adds no bitmap entry.
        AsiInputFile f = Input("bitmap R 3 7\nbitm G 0 9\nbitweight R 3 0.5\nbitw B 1 2\n");
        Assert.Equal(7, f.Bitmaps["R-3"]);
        Assert.Equal("G-0", f.Bitmaps.ReverseLookup(9));
        Assert.Equal("?", f.Bitmaps.ReverseLookup(5));
        Assert.Equal(0.5, f.BitWeights["R-3"]);
        Assert.Equal(1.0, f.BitWeights["G-0"]);
        Assert.Equal(2.0, f.BitWeights["B-1"]);
        Assert.False(f.Bitmaps.ContainsKey("B-1"));
    }

    [Fact]
    public void SequenceEndTimes()
    {
        // With FRAME_RATE 100 one frame is 10000 us. E gives the end directly (200), T adds a
        // duration to the begin (300 + 50), and a hang ends at the next line's begin (500). The
        // last hang ends at 10100, which is the first begin 100 plus one frame. The seq with no E,
        // T or hang is not kept, which leaves 4.
        AsiInputFile f = Input("def FRAME_RATE 100\nseq R 1 G2(x) B100 E200\nseq G 0 B300 T50\n" +
            "seq B 3 B400 hang\nseq R 4 B500 hang\nseq R 5 B600\n");
        Assert.Equal(4, f.Subsequences.Count);
        Assert.Equal("R-1 R-G2", f.Subsequences[0].BitPattern);
        Assert.Equal(200, f.Subsequences[0].EndTime);
        Assert.Equal(350, f.Subsequences[1].EndTime);
        Assert.Equal(500, f.Subsequences[2].EndTime);
        Assert.Equal(10100, f.Subsequences[3].EndTime);
    }

    [Fact]
    public void DotDecimalsUnderACommaCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The German culture writes decimals with a comma, so these checks show that all three
        // parsers still read '.'; finally restores the thread's culture for later tests.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(1.5, Input("def AA 1.5\n").Parameters["AA"]);
            var mem = new AsiMemoryInstructionFile(Write("clr 2.5\n"));
            mem.Parse();
            Assert.Equal(2.5, mem.AsiMemoryInstructions[0].AbsoluteTime);
            Assert.Equal(3.5, new AsiResetInstructionFile(Write("rst 3.5\n")).AsiResetInstructions[0].AbsoluteTime);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void MemoryKeywordsAndRelativeTimes()
    {
        // A negative time is relative to the previous instruction: ld -5 after 10 gives 15, and
        // clr -10 after 30 gives 40. ldb reads time, bit and group. The '.' line is skipped, so 5
        // of the 6 lines are kept.
        var file = new AsiMemoryInstructionFile(Write(
            "ldb 10,3,2\nld -5,4 ; full\n. ldb 1,1,1\nldbc 30,5,1\nclr -10\nclrb 50,2\n"));
        file.Parse();
        AsiMemoryInstructionCollection m = file.AsiMemoryInstructions;
        Assert.Equal(5, m.Count);
        var ldb = Assert.IsType<AsiGroupLoadMemoryInstruction>(m[0]);
        Assert.Equal(3, ldb.Bit);
        Assert.Equal(2, ldb.Group);
        Assert.Equal(4, Assert.IsType<AsiFullLoadMemoryInstruction>(m[1]).Bit);
        Assert.Equal(15, m[1].AbsoluteTime);
        Assert.Equal(5, Assert.IsType<AsiGroupLoadWithEmbeddedClearMemoryInstruction>(m[2]).Bit);
        Assert.IsType<AsiGlobalClearMemoryInstruction>(m[3]);
        Assert.Equal(40, m[3].AbsoluteTime);
        Assert.Equal(2, Assert.IsType<AsiGroupClearMemoryInstruction>(m[4]).Group);
    }

    [Fact]
    public void ResetKeywordsAndRelativeTimes()
    {
        // The same relative rule holds here: rstb -10 after 100 gives 110, nop -5 then gives 115
        // and rht -20 gives 130. The '.' line is skipped.
        AsiResetInstructionCollection r = new AsiResetInstructionFile(Write(
            "rst 100\nrstb -10,2\n. rst 1\nnop -5\nrht -20\nrxtb 200,3\n")).AsiResetInstructions;
        Assert.Equal(5, r.Count);
        Assert.IsType<AsiGlobalResetInstruction>(r[0]);
        Assert.Equal(2, Assert.IsType<AsiGroupResetInstruction>(r[1]).Group);
        Assert.Equal(110, r[1].AbsoluteTime);
        Assert.IsType<ResetNopInstruction>(r[2]);
        Assert.Equal(115, r[2].AbsoluteTime);
        Assert.IsType<AsiGlobalClearPlusResetInstruction>(r[3]);
        Assert.Equal(130, r[3].AbsoluteTime);
        Assert.Equal(3, Assert.IsType<AsiFastClearResetInstruction>(r[4]).Group);
    }

    [Fact]
    public void MasksGoToTheNextTimedStepOnly()
    {
        // Both smsk and tmsk attach to rst 10, the next timed line, and neither carries over to
        // rst 20.
        AsiResetInstructionCollection r = new AsiResetInstructionFile(Write(
            "smsk 3\ntmsk 1\nrst 10\nrst 20\n")).AsiResetInstructions;
        Assert.Equal(2, r[0].AuxInstructions.Count);
        Assert.Empty(r[1].AuxInstructions);
    }

    [Fact]
    public void TheLastSmskCounts()
    {
        // IsBitEnabled returns -1 until an smsk is added; a tmsk alone does not count. After smsk
        // 1 and smsk 2 the last one rules: mask 2 gives 0 for bit 0 and 1 for bit 1.
        var aux = new AuxInstructionCollection();
        Assert.Equal(-1, aux.IsBitEnabled(0));
        aux.Add(new TmskInstruction(1, ""));
        Assert.Equal(-1, aux.IsBitEnabled(0));
        aux.Add(new SmskInstruction(1, ""));
        aux.Add(new SmskInstruction(2, ""));
        Assert.Equal(0, aux.IsBitEnabled(0));
        Assert.Equal(1, aux.IsBitEnabled(1));
    }

    [Fact]
    public void WindowFromSeqRateWhenNoFrameRate()
    {
        // With no FRAME_RATE the window is SEQ_REPEAT periods of SEQ_RATE: 4 × 250 us = 1000 us,
        // or 4000 pixels at 4 px/us.
        string dir = Asid.Folder("x.inp", "def SEQ_RATE 4000\ndef SEQ_REPEAT 4\n", "x.rst", "", "x.mem", "");
        string text;
        Assert.Equal(0, Asid.Run(dir, out text, "x.inp"));
        using (Bitmap b = Asid.Picture(dir))
            Assert.Equal(4000, b.Width);
    }

    [Fact]
    public void LatenciesShiftMemoryInstructionsBeforeTheTimeOrder()
    {
        // The clear moves from 90 into the window at 110 and the load from 100 to 130; a reset at
        // 95 stays before the window, where the drawing stops walking back.
        string dir = Asid.Folder("x.inp", "def FRAME_RATE 1000\ndef CLEAR_LATENCY 20\ndef MEMORY_LATENCY 30\n" +
            "def CLEAR_TIME 10\ndef GROUP_LOAD_TIME 10\n", "x.rst", "rst 95\nrst 150\n", "x.mem", "clr 90\nldb 100,0,1\n");
        string text;
        // At 1 px/us from 100 us, the shifted clear spans x 10 to 20 and the shifted load spans x
        // 30 to 40. So x 15 and x 38 fall on them, and x 5 stays empty.
        Assert.Equal(0, Asid.Run(dir, out text, "-s:100", "-e:200", "-res:1", "x.inp"));
        using (Bitmap b = Asid.Picture(dir))
        {
            Assert.True(Asid.Is(b, 15, 20, Color.Blue));
            Assert.True(Asid.Is(b, 38, 22, Color.SeaGreen));
            Assert.True(Asid.Is(b, 5, 22, Color.Black));
        }
    }

    [Theory]
    [InlineData("-s:100 x.inp", "ERROR: Invalid start to finish.", 1)]
    [InlineData("-s:0 -e:abc x.inp", "ERROR: Could not deduce end time from argument.", 1)]
    [InlineData("-res:0 x.inp", "WARNING: Resolution must be > 0 px/us. Defaulting to 4 px/us.", 0)]
    public void WindowAndResolutionChecks(string args, string message, int code)
    {
        string dir = Asid.Folder("x.inp", JobTests.Inp, "x.rst", "", "x.mem", "");
        string text;
        Assert.Equal(code, Asid.Run(dir, out text, args));
        Assert.Contains(message, text);
    }
}
