/*
 * Reads a memory-instruction text file and turns each recognised line into a memory instruction
 * object. The path constructor only reads the text, so Parse must be called afterwards to
 * normalise line endings, drop '.' comment lines and fill the collection. A single alternation
 * pattern classifies each line by its keyword: ld, ldb, ldbc, clr or clrb. Any other non-empty
 * line is reported and skipped. A negative time is read as an offset from the time of the previous
 * recognised instruction.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;

public class AsiMemoryInstructionFile
{
    private string mMemoryInstructionText;
    private AsiMemoryInstructionCollection mMemoryInstructions;

    public AsiMemoryInstructionCollection AsiMemoryInstructions
    {
        get { return mMemoryInstructions; }
    }

    private void FillMemoryArray()
    {
        // Each keyword must be followed by a space or tab, so "ldb" and "clr" do not match the
        // start of "ldbc" or "clrb", and the left-to-right order of the alternatives still picks
        // the right branch. A trailing ";" comment is captured, including its newline. The last
        // alternative catches any other non-empty line, so a malformed line such as "ld 5" gets
        // the whole line as LoadType and falls into the warning branch. Blank lines match nothing.
        Regex lineParserRegex = new Regex
            (   "^[ \\t]*(?<LoadType>ldb)[ \\t]+"+
                "(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))"+
                "[ \\t]*,[ \\t]*"+
                "(?<Bitplane>\\d+)[ \\t]*,[ \\t]*"+           
                "(?<Group>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?|" + // GROUP LOAD

                "^[ \\t]*(?<LoadType>ld)[ \\t]+"+
                "(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))"+
                "[ \\t]*,[ \\t]*"+
                "(?<Bitplane>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?|" + // FULL LOAD

                "^[ \\t]*(?<LoadType>ldbc)[ \\t]+"+
                "(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))"+
                "[ \\t]*,[ \\t]*"+
                "(?<Bitplane>\\d+)[ \\t]*,[ \\t]*"+           
                "(?<Group>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?|" + // GROUP LOAD W/ EMBEDDED CLR

                "^[ \\t]*(?<LoadType>clr)[ \\t]+"+
                "(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))"+
                "[ \\t]*(;((?<Comment>.*)\\n))?|" + // GLOBAL CLEAR
                               
                "^[ \\t]*(?<LoadType>clrb)[ \\t]+"+
                "(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))"+
                "[ \\t]*,[ \\t]*(?<Group>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?|" + // GROUP CLEAR 

                "^(?<LoadType>.+)\\n",

            RegexOptions.Multiline);

        MatchCollection loadMatches = lineParserRegex.Matches(mMemoryInstructionText);

        Match loadMatch;

        int numLoads = loadMatches.Count;

        double timeTop;

        string type;

        double time;

        int group;

        int bitPlane;

        // Relative times are measured from the last recognised instruction, starting at 0, e.g.
        // "clr 100" then "ld -20, 4" gives 120, then "clrb -5, 2" gives 125. timeTop is updated
        // after every recognised instruction, absolute or relative.
        timeTop = 0;

        // Never assigned, so every instruction is built with a null aux collection and an empty
        // comment, even when a comment was captured.
        AuxInstructionCollection auxInstructions = null;

        for (int i = 0; i < numLoads; i++)
        {
            loadMatch = loadMatches[i];

            type = loadMatch.Groups["LoadType"].Value;

            if (type == "clr")
            {
                time = Double.Parse(loadMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);

                if (time < 0)
                {
                    time = timeTop+(time*(-1));
                }

		        mMemoryInstructions.Add(new AsiGlobalClearMemoryInstruction(time, "", auxInstructions));
                
                timeTop = time;
            }
            else if (type == "ldb")
            {
                time = Double.Parse(loadMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);

                if (time < 0)
                {
                    time = timeTop+(time*(-1));
                }
                
                group = Int32.Parse(loadMatch.Groups["Group"].Value);
                bitPlane = Int32.Parse(loadMatch.Groups["Bitplane"].Value);

		        mMemoryInstructions.Add
                    (new AsiGroupLoadMemoryInstruction(time, bitPlane, group, "", auxInstructions));

                timeTop = time;
            }
            else if (type == "ld")
            {
                time = Double.Parse(loadMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);

                if (time < 0)
                {
                    time = timeTop+(time*(-1));
                }
             
                bitPlane = Int32.Parse(loadMatch.Groups["Bitplane"].Value);

		        mMemoryInstructions.Add(new AsiFullLoadMemoryInstruction(time, bitPlane, "", auxInstructions));

                timeTop = time;
            }
            else if (type == "ldbc")
            {
                time = Double.Parse(loadMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);

                if (time < 0)
                {
                    time = timeTop+(time*(-1));
                }
                
                group = Int32.Parse(loadMatch.Groups["Group"].Value);
                bitPlane = Int32.Parse(loadMatch.Groups["Bitplane"].Value);

		        mMemoryInstructions.Add
                    (new AsiGroupLoadWithEmbeddedClearMemoryInstruction(time, bitPlane, group, "", auxInstructions));

                timeTop = time;
            }
            else if (type == "clrb")
            {
                time = Double.Parse(loadMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);

                if (time < 0)
                {
                    time = timeTop+(time*(-1));
                }

                group = Int32.Parse(loadMatch.Groups["Group"].Value);

		        mMemoryInstructions.Add(new AsiGroupClearMemoryInstruction(time, group, "", auxInstructions));

                timeTop = time;
            }
            else
            {
                // Reached by lines caught only by the last alternative, and by lines whose keyword
                // is not one of the five handled types.
                Console.WriteLine("WARNING: Could not parse instruction. Ignoring... ("+type+")");
            }       
        }
    }

    /// <summary>
    /// Cleaning must run first, because the line patterns rely on "\n" endings and on comment lines
    /// being gone. Each call appends another full set of instructions to the same collection.
    /// </summary>
    public void Parse()
    {
        StripCommentsAndClean();
        FillMemoryArray();
    }

    private void StripCommentsAndClean()
    {
        // CRLF and lone CR become LF so that patterns ending in "\n" match the end of every line.
        Regex commentTokenRegex = new Regex("\\r\\n|\\r", RegexOptions.Multiline);

        mMemoryInstructionText = commentTokenRegex.Replace(mMemoryInstructionText, "\n");

        // Removes whole lines starting with '.', including their newline. Unlike the input file
        // cleanup, there is no '!' exception, and ';' comments are left for the line pattern to
        // capture.
        commentTokenRegex = new Regex("^[ \\t]*\\..*\\n", RegexOptions.Multiline);

        mMemoryInstructionText = commentTokenRegex.Replace(mMemoryInstructionText, "");
    }
    
    public AsiMemoryInstructionFile()
    {
        mMemoryInstructionText = "";
    }

    /// <summary>
    /// Creates the instruction collection and reads the whole file; nothing is parsed until Parse
    /// is called.
    /// </summary>
    public AsiMemoryInstructionFile(string path)
    {
        mMemoryInstructions = new AsiMemoryInstructionCollection();

        using (StreamReader sr = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read)))
        {
            mMemoryInstructionText = sr.ReadToEnd();
        }
    }
}
