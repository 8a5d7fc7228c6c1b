/*
 * Loads a text file of timed reset instructions and turns it into an ordered
 * AsiResetInstructionCollection. The constructor reads the whole file, normalizes its line endings
 * and removes lines that start with a dot, then parses the remaining lines with one regex. smsk
 * and tmsk lines are buffered and attached to the next timed instruction, so they must come before
 * the instruction they belong to. A negative time is an offset from the previous timed
 * instruction.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
public class AsiResetInstructionFile
{
	private AsiResetInstructionCollection mResetInstructions;
	private string mResetInstructionText;
	public override string ToString()
	{
		return mResetInstructions.ToString();
	}

	public AsiResetInstructionCollection AsiResetInstructions
	{
		get
		{
			return mResetInstructions;
		}
	}

	public AsiResetInstructionFile(string path)
	{
		mResetInstructions = new AsiResetInstructionCollection();
		mResetInstructionText = "";
		// The file is opened read-only, and the reader is disposed before any parsing starts.
		using (StreamReader resetInstructionFile =
				new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read)))
		{
			mResetInstructionText = resetInstructionFile.ReadToEnd();
		}
		// This must run before FillResetArray, because every pattern there expects lines to end in
		// a bare "\n".
		StripCommentsAndClean();
		FillResetArray();
	}

	private void FillResetArray()
	{
		// Each alternative is anchored at a line start. The last alternative catches any other
		// line that ends in a newline, so that line reaches the warning branch instead of being
		// silently skipped. A trailing comment is captured only when a newline follows it.
		Regex theInstructions =
		new Regex(@"^[ \t]*(?<ResetType>rst)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*(;((?<Comment>.*)\n))?|" +
		@"^[ \t]*(?<ResetType>rstb)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*,[ \t]*(?<Group>\d+)[ \t]*(;((?<Comment>.*)\n))?|" +
		@"^[ \t]*(?<ResetType>rht)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*(;((?<Comment>.*)\n))?|" +
		@"^[ \t]*(?<ResetType>rxtb)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*,[ \t]*(?<Group>\d+)[ \t]*(;((?<Comment>.*)\n))?|" +
		@"^[ \t]*(?<ResetType>nop)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*(;((?<Comment>.*)\n))?|" +
		@"^[ \t]*(?<ResetType>smsk)[ \t]+(?<Value>\d+)[ \t]*(;((?<Comment>.*)\n))?|" +
		@"^[ \t]*(?<ResetType>tmsk)[ \t]+(?<Value>\d+)[ \t]*(;((?<Comment>.*)\n))?|" +
		@"^(?<ResetType>.+)\n", RegexOptions.Multiline);
		MatchCollection AllInstructions = theInstructions.Matches(mResetInstructionText);
		Match AnInstruction;
		string Instruction;
		double time, lastTime;
		int group;
		int numInstructions = AllInstructions.Count;
		// Starting at zero means a negative first time counts from zero, so "rst -2.5" gives 2.5.
		lastTime = 0;
		AuxInstructionCollection auxInstructions = new AuxInstructionCollection();

		for (int i = 0; i < numInstructions; i++)
		{
			AnInstruction = AllInstructions[i];
			Instruction = AnInstruction.Groups["ResetType"].Value;
			if (Instruction == "rst")
			{
				time = double.Parse(AnInstruction.Groups["Time"].Value, CultureInfo.InvariantCulture);
				if (time < 0)
				{
					// A negative time is turned into an offset from lastTime. For example, a
					// previous time of 10 followed by "rst -2.5" gives 12.5.
					time = lastTime + (time*-1);
				}
				mResetInstructions.Add(new AsiGlobalResetInstruction(time, "", auxInstructions));
				lastTime = time;
				// Each timed instruction takes ownership of the buffered aux list. A fresh list
				// starts the next group.
				auxInstructions = new AuxInstructionCollection();
			}
			else if (Instruction == "rstb")
			{
				time = double.Parse(AnInstruction.Groups["Time"].Value, CultureInfo.InvariantCulture);
				if (time < 0)
				{
					time = lastTime + (time * -1);
				}
				string Comment = AnInstruction.Groups["Comment"].Value;
				group = int.Parse(AnInstruction.Groups["Group"].Value);
				mResetInstructions.Add(new AsiGroupResetInstruction(time, group, Comment, auxInstructions));
				lastTime = time;
				auxInstructions = new AuxInstructionCollection();
			}
			else if (Instruction == "rht")
			{
				time = double.Parse(AnInstruction.Groups["Time"].Value, CultureInfo.InvariantCulture);
				string Comment = AnInstruction.Groups["Comment"].Value;
				if (time < 0)
				{
					time = lastTime + (time * -1);
				}
				mResetInstructions.Add(new AsiGlobalClearPlusResetInstruction(time, Comment, auxInstructions));
				lastTime = time;
				auxInstructions = new AuxInstructionCollection();
			}
			else if (Instruction == "rxtb")
			{
				time = double.Parse(AnInstruction.Groups["Time"].Value, CultureInfo.InvariantCulture);
				string Comment = AnInstruction.Groups["Comment"].Value;
				if (time < 0)
				{
					time = lastTime + (time * -1);
				}
				group = int.Parse(AnInstruction.Groups["Group"].Value);
				mResetInstructions.Add(new AsiFastClearResetInstruction(time, group, Comment, auxInstructions));
				lastTime = time;
				auxInstructions = new AuxInstructionCollection();
			}
			else if (Instruction == "nop")
			{
				time = double.Parse(AnInstruction.Groups["Time"].Value, CultureInfo.InvariantCulture);
				string Comment = AnInstruction.Groups["Comment"].Value;
				if (time < 0)
				{
					time = lastTime + (time * -1);
				}
				// Unlike the other timed instructions, nop does not update lastTime. After "rst
				// 10", "nop -5" gives 15, and a following "rst -1" gives 11.
				mResetInstructions.Add(new ResetNopInstruction(time, Comment, auxInstructions));
				auxInstructions = new AuxInstructionCollection();
			}
			else if (Instruction == "smsk")
			{
				int theData = int.Parse(AnInstruction.Groups["Value"].Value);
				string Comment = AnInstruction.Groups["Comment"].Value;
				// Aux instructions accumulate until the next timed instruction. Any that follow
				// the last timed instruction are never added to the result.
				auxInstructions.Add(new SmskInstruction(theData, Comment));
			}
			else if (Instruction == "tmsk")
			{
				int theData = int.Parse(AnInstruction.Groups["Value"].Value);
				string Comment = AnInstruction.Groups["Comment"].Value;
				auxInstructions.Add(new TmskInstruction(theData, Comment));
			}
			else
			{
				// On this path, ResetType holds the entire unrecognized line.
				Console.WriteLine("WARNING: Could not parse instruction. Ignoring... (" + Instruction + ")");
			}
		}
	}

	private void StripCommentsAndClean()
	{
		Regex LF = new Regex(@"\r\n|\r", RegexOptions.Multiline);
		// Converting CRLF and lone CR to LF lets the patterns rely on "\n" alone.
		mResetInstructionText = LF.Replace(mResetInstructionText, "\n");
		// This removes a whole line, including its newline, when its first non-blank character is
		// a dot.
		Regex Comment = new Regex(@"^[ \t]*\..*\n", RegexOptions.Multiline);
		mResetInstructionText = Comment.Replace(mResetInstructionText, "");
	}
}
