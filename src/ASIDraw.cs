/*
 * Command-line entry point that reads an .inp file with its matching .mem and .rst instruction
 * files and writes an .asid timing drawing. Main takes options from every argument except the
 * last, which must be the .inp path. It then checks the resolution, the times and that the files
 * exist, all before any parsing. Memory instructions are shifted by the CLEAR_LATENCY and
 * MEMORY_LATENCY parameters of the input file, then merged with the reset instructions and sorted.
 * The drawing window comes from -s:/-e: or is derived from the frame or sequence rate. Returns 0
 * on success or help, and 1 on any reported error.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Resources;

class ASIDraw
{
    [STAThread]
    static int Main( string[] args )
    {
        // Display help
        String         lineBreak      = "-".PadRight( 79, '-' ) + "\n";
        // Printed when there are no arguments or a help flag is seen before the last argument.
        String         usage          =   "\n" +
                                          lineBreak +
                                          "ASI Draw (v1.4.0)\n" +
                                          lineBreak + "Usage: asid.exe [options] <*.inp>"                  + "\n" +
                                          "\n" +
                                          "Optional Arguments:"                                       + "\n" +
                                          ""                                                          + "\n" +
                                          "-rel2inp  : Indicate that input include paths are relative to the input file's" + "\n" +
                                          "          : location. By default, include paths are considered relative to the" + "\n" +
                                          "          : executable's location." + "\n" +
                                          "-s:time   : The time drawing should begin in microseconds. Default is the"     + "\n" +
                                          "          : the begin time of the first instruction."         + "\n" +
                                          "-e:time   : The time drawing should end in microseconds. The default is one"  + "\n" +
                                          "          : frame period beyond the first instruction."       + "\n" +
                                          "-res:res  : The resolution of the drawing in horizontal pixels per us."       + "\n" +
                                          "          : Default is 4."  + "\n" +
                                          "-revbw    : Reverse black and white. Useful for saving ink when printing." + "\n" +
                                          "-memrst:f : Base filename for memory and reset files " + "\n" +
                                          "          : Use this option when mem/rst filename differs from inp filename.\n" +
                                          "          : e.g. use '-memrst:f' for f.mem, f.rst\n"
                                          ;
        String[]       help           = new String[] { "-h", "-help", "--help" };
        bool           includeRelative = false;
        String         inputFilename   = "";
        String         fnMemRst        = "";
        double         start           = -1;
        double         end             = -1;
        bool           timesSpecified  = false;
        double         resolution      = 4.0;   // pixels per us
        bool           reverseBW       = false;
        // Matches an optional sign and a decimal number such as 12, 12., .5 or -3.25. Only -e:
        // uses it, and it keeps the first number found in the text.
        Regex          regEx           = new Regex(@"[+-]?([0-9]+\.[0-9]*|\.[0-9]+|[0-9]+)");

        // Check for proper usage
        if( args.Length == 0 )
        {
            // With no arguments there is nothing to draw, so the program shows usage and exits
            // with 0.
            Console.WriteLine( usage );
            return( 0 );
        }

        // Parse command-line arguments
        for( int i = (args.Length - 2); i >=0; --i )
        {
            // The loop runs from the second-to-last argument down to the first and skips the last,
            // which is taken as the input file. Because it runs backwards, a repeated option is
            // applied for the last time at its earliest occurrence, so that one wins: '-res:2
            // -res:8 a.inp' leaves the resolution at 2.
            if(( args[i] == help[0] ) ||
               ( args[i] == help[1] ) ||
               ( args[i] == help[2] ))
            {
                Console.WriteLine( usage );
                return( 0 );
            }

            else if( args[i] == "-rel2inp" )
            {
                includeRelative = true;
            }
            else if(( args[i].Length >= "-s:".Length ) &&
                    ( args[i].Substring( 0, "-s:".Length ) == "-s:" ))
            {
                timesSpecified = true;
                // The text after -s: goes straight through Double.Parse in the current culture, so
                // it must be a plain number; text such as '100us' throws.
                start = Double.Parse( args[i].Substring( "-s:".Length ));
            }
            else if(( args[i].Length >= "-e:".Length ) &&
                    ( args[i].Substring( 0, "-e:".Length ) == "-e:" ))
            {
                timesSpecified = true;

                // -e: is more lenient than -s:. For example, '-e:16667us' keeps the first numeric
                // match, 16667, and text with no digits at all is reported as an error.
                String s = args[i].Substring( "-e:".Length );
                if( regEx.IsMatch( s ))
                {    
                    s = regEx.Match( s ).Value;
                    end = Double.Parse(s);
                }
                else
                {
                    Console.WriteLine( "ERROR: Could not deduce end time from argument." );
                    return( 1 );
                }
            }
            else if(( args[i].Length >= "-res:".Length ) &&
                    ( args[i].Substring( 0, "-res:".Length ) == "-res:" ))
            {
                // Parsed like -s:; a value of zero or less is replaced by 4 after the loop.
                resolution = Double.Parse( args[i].Substring( "-res:".Length ));
            }
            else if (args[i].Length >= "-memrst:".Length && args[i].Substring(0, "-memrst:".Length) == "-memrst:")
            {
                // A base name without extension: .mem and .rst are appended later and replace the
                // names derived from the input file.
                fnMemRst = args[i].Substring("-memrst:".Length);
                Console.WriteLine("-memrst: = " + fnMemRst);
            }
            else if(   args[i] == "-revbw" )
            {
                reverseBW = true;
            }
            else
            {
                // Unknown options only produce a warning, and parsing goes on.
                Console.WriteLine( "WARNING: Unrecognized option. (" + args[i] + ")" );
            }
        }

        if( resolution <= 0 )
        {
            Console.WriteLine( "WARNING: Resolution must be > 0 px/us. Defaulting to 4 px/us." );
            resolution = 4.0;
        }
        if( timesSpecified )
        {
            // Giving either -s: or -e: turns this check on. The one left out stays at -1, so both
            // must be given with 0 <= start < end. For example, '-s:0 -e:100' passes, while
            // '-s:50' alone fails.
            if(( end <= start ) ||
               ( start < 0 )    ||
               ( end < 0 ))
            {
                Console.WriteLine( "ERROR: Invalid start to finish." );
                return( 1 );
            }
        }

        // The comparison with the extension is exact and case-sensitive, so 'a.INP' is rejected.
        inputFilename = args[ args.Length - 1 ];
        if( System.IO.Path.GetExtension( inputFilename ) != ".inp" )
        {
            Console.WriteLine( "ERROR: Input file not specified." );
            return( 1 );
        }
        // Everything after the last dot is replaced, so 'run/a.inp' gives 'run/a.mem' and
        // 'run/a.rst'. The check above guarantees that this dot exists.
        String mem_filename = inputFilename.Substring( 0, inputFilename.LastIndexOf( '.' )) + ".mem";
        String rst_filename = inputFilename.Substring( 0, inputFilename.LastIndexOf( '.' )) + ".rst";
        // CAUTION: fnMemRst may include a path directory, and it must.
        if (fnMemRst != "")
        {
            mem_filename = fnMemRst + ".mem";
        }
        if (fnMemRst != "")
        {
            rst_filename = fnMemRst + ".rst";
        }
        Console.WriteLine("Inp filename = " + inputFilename);
        Console.WriteLine("Mem filename = " + mem_filename);
        Console.WriteLine("Rst filename = " + rst_filename);

        // All three files are checked before any of them is parsed, so a missing one ends the run
        // with 1 before anything is read.
        if( !File.Exists( inputFilename ))
        {
            Console.WriteLine( "ERROR: File not found. (" + inputFilename + ")" );
            return( 1 );
        }
        if (!File.Exists(rst_filename))
        {
            Console.WriteLine("ERROR: File not found. (" + rst_filename + ")");
            return (1);
        }
        if (!File.Exists(mem_filename))
        {
            Console.WriteLine("ERROR: File not found. (" + mem_filename + ")");
            return (1);
        }

        // Create the input file, parse it and gather instructions.
        AsiInputFile inputFile = new AsiInputFile( inputFilename, includeRelative );

        // Before we get to parsing the reset instructions into the input files, let's add timing related
        // information if it's there.  We need to re-time memory instructions.
        double clearLatency = 0;
        // Both latencies must be known before the memory instructions are re-timed below, and each
        // one falls back to 0 with a warning.
        double memoryLatency = 0;

		// CLEAR_LATENCY may not be defined.
        if (inputFile.Parameters.ContainsKey("CLEAR_LATENCY"))
        {
            clearLatency = inputFile.Parameters["CLEAR_LATENCY"];
        }
        else
        {
            Console.WriteLine("WARNING: CLEAR_LATENCY not defined in the input file...defaulting to zero.");
        }

	// MEMORY_LATENCY may not be defined.
        if (inputFile.Parameters.ContainsKey("MEMORY_LATENCY"))
        {
            memoryLatency = inputFile.Parameters["MEMORY_LATENCY"];
        }
        else
        {
            Console.WriteLine("WARNING: MEMORY_LATENCY not defined in the input file...defaulting to zero.");
        }

        // Create the memory file and parse it.
        AsiMemoryInstructionFile memoryFile = new AsiMemoryInstructionFile(mem_filename);
        memoryFile.Parse();

        //
        // Add timing related information into the memory instruction.
        //
        foreach (AsiInstruction i in memoryFile.AsiMemoryInstructions)
        {
            // Only the two clear types get CLEAR_LATENCY, and only the two group-load types get
            // MEMORY_LATENCY. Other memory instructions, such as full loads, keep the time they
            // were parsed with. For example, a clrb at 100 with CLEAR_LATENCY 5 moves to 105. This
            // runs before the merge so that the sort sees the shifted times.
            if (i is AsiGlobalClearMemoryInstruction || i is AsiGroupClearMemoryInstruction)
            {
                i.AbsoluteTime = i.AbsoluteTime + clearLatency;
            }
            else
            {
                if (i is AsiGroupLoadMemoryInstruction || i is AsiGroupLoadWithEmbeddedClearMemoryInstruction)
                {
                    i.AbsoluteTime = i.AbsoluteTime + memoryLatency;
                }
            }
        }

        // Create the reset file and parse it.
        AsiResetInstructionFile resetFile = new AsiResetInstructionFile( rst_filename );

        AsiInstructionCollection asiInstructions = new AsiInstructionCollection();
        // Reset and memory instructions are pooled into one collection so that the sort can
        // interleave them by time.
        asiInstructions.Add( resetFile.AsiResetInstructions );
        asiInstructions.Add( memoryFile.AsiMemoryInstructions );
        asiInstructions.Sort();     // Now time-ordered

        // Deduce drawing time if not specified
        if( !timesSpecified )
        {
            // Without -s:/-e:, FRAME_RATE is needed unless both SEQ_RATE and SEQ_REPEAT are
            // present.
            if (!inputFile.Parameters.ContainsKey("FRAME_RATE"))
            {
                if (!inputFile.Parameters.ContainsKey("SEQ_RATE") || !inputFile.Parameters.ContainsKey("SEQ_REPEAT"))
                {
                    Console.WriteLine ("ERROR: Cannot deduce drawing time. Frame rate not specified.");
                    return(1);
                }
            }

            // Set drawing begin/end times
            if (!inputFile.Parameters.ContainsKey("FRAME_RATE"))
            {
                start = 0;
                // The window is one frame period starting at 0. For example, SEQ_RATE 120 with
                // SEQ_REPEAT 2 gives a frame rate of 60, so end = 1e6 / 60 ≈ 16666.7.
                end = 1e6 / ((inputFile.Parameters["SEQ_RATE"] / inputFile.Parameters["SEQ_REPEAT"])) + start;
            }
            else
            {
                start = 0;
                // FRAME_RATE takes precedence over the sequence pair when both exist. FRAME_RATE
                // 60 gives end ≈ 16666.7.
                end = 1e6 / (inputFile.Parameters["FRAME_RATE"]) + start;
            }
        }

        // Generate the drawing
        String outputFilename = inputFilename.Substring( 0, inputFilename.LastIndexOf( '.' )) + ".asid";
        // The output is written next to the input with .asid in place of .inp. RESET_SEQUENCE_TIME
        // is optional and passed as 0 when it is absent.
        double resetSequenceTime = inputFile.Parameters.ContainsKey("RESET_SEQUENCE_TIME") ? inputFile.Parameters["RESET_SEQUENCE_TIME"] : 0;
        new AsiSequenceDrawing().Draw( asiInstructions, inputFile, resetSequenceTime, outputFilename, start, end, resolution, reverseBW);
        return( 0 );
    }
}
