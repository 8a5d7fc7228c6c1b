/*
 * Reads an input text file, splices in any #include files, strips comment lines, then uses regular
 * expressions to turn its directives into parameters, lamp waveform points, illuminator colours
 * and aux values, bit maps, bit weights and timed subsequences. The constructor runs every step in
 * a fixed order: read, ReplaceIncludes, Cleanup, then AssembleWithoutErrorChecking, so included
 * text is also cleaned and parsed. Bit maps, bit weights and sequence tokens share keys of the
 * form "Color-RelBit". Subsequence end times marked "hang" are resolved only after every sequence
 * line has been read, from the next subsequence or from the FRAME_RATE parameter. The results are
 * exposed through read-only properties.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.IO;
using System.Drawing;
using System.Globalization;

public class AsiInputFile
{
    /// <summary>
    /// Holds the whole input text; ReplaceIncludes and Cleanup rewrite it in place before any
    /// parsing reads it.
    /// </summary>
    private string mAsiInputText;
    private ParameterDictionary mParams;
    private BitmapDictionary mBitmapDictionary;
    private BitWeightDictionary mBitWeightDictionary;
    /// <summary>
    /// Subsequences are stored in the order their sequence lines appear in the text, not sorted by
    /// begin time.
    /// </summary>
    private AsiInputSubsequenceCollection mSubseqCollection;

    private BitmapDictionary illuminatorRgbs;
    private BitmapDictionary illuminatorAuxs;

    private bool mIncludesRelativeToThis;
    private string mFilePath;

    /// <summary>
    /// Filled with LampWaveformPoint objects during AssembleWithoutErrorChecking and left sorted by
    /// ascending Time.
    /// </summary>
    private ArrayList lampPoints;

    public AsiInputFile(string path, bool includesRelativeToThis)
    {
        mIncludesRelativeToThis = includesRelativeToThis;
        mFilePath = path;

        mParams = new ParameterDictionary();
        mBitmapDictionary = new BitmapDictionary();
        illuminatorRgbs = new BitmapDictionary();
        mBitWeightDictionary = new BitWeightDictionary();
        illuminatorAuxs = new BitmapDictionary();
        mSubseqCollection = new AsiInputSubsequenceCollection();

        // FileMode.Open throws if the file does not exist, so a missing main input fails
        // construction, unlike a missing include file.
        using (StreamReader sr = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read)))
        {
            mAsiInputText = sr.ReadToEnd();
        }

        ReplaceIncludes(mIncludesRelativeToThis);
        Cleanup();		
        AssembleWithoutErrorChecking();
    }

    public BitmapDictionary Bitmaps
    {
        get { return mBitmapDictionary; }
    }

    public BitWeightDictionary BitWeights
    {
        get { return mBitWeightDictionary; }
    }

    public BitmapDictionary IllumAuxs
    {
        get { return illuminatorAuxs; }
    }

    public BitmapDictionary IllumRgbs
    {
        get { return illuminatorRgbs; }
    }

    public ParameterDictionary Parameters
    {
        get { return mParams; }
    }

    public AsiInputSubsequenceCollection Subsequences
    {
        get { return mSubseqCollection; }
    }

    public ArrayList LampPoints
    {
        get { return lampPoints; }
    }

    /// <summary>
    /// Repeatedly replaces the first #include directive with the named file's text, then rescans
    /// the whole text, so includes nested inside included text are expanded too. The loop ends only
    /// when no directive is left.
    /// </summary>
    private void ReplaceIncludes(bool relativeToInput)
    {
        // Only letters, digits, '_', '.', '\' and '/' are accepted in the file name, so a path
        // containing spaces is cut at the first space.
        string strIncludePath = "#include[ \\t]+(?<filename>[A-Za-z0-9_.\\\\/]+)";

        string relPath;

        if (relativeToInput)
        {
            relPath = Path.GetDirectoryName(Path.GetFullPath(mFilePath));
        }
        else
        {
            relPath = Directory.GetCurrentDirectory();
        }
        
        Regex includeRegex = new Regex(strIncludePath, RegexOptions.Multiline);
        MatchCollection includes = includeRegex.Matches(mAsiInputText);

        while (includes.Count > 0)
        {
            int index = includes[0].Index;
            int length = includes[0].Length;
            
            string textBefore = mAsiInputText.Substring(0, index);
            string textAfter = mAsiInputText.Substring(index+length);

            string includedText = "";

            string includeFile = includes[0].Groups["filename"].Value;
         
            // A relative name is joined to the base directory, e.g. base "/proj" and "inc/a.txt"
            // give "/proj/inc/a.txt".
            if (!Path.IsPathRooted(includeFile))
            {
                includeFile = relPath+Path.DirectorySeparatorChar+includeFile;
            }

            if (!File.Exists(includeFile))
            {
                // A missing file is replaced by a newline, which keeps the text before and after
                // the directive on separate lines.
                mAsiInputText = textBefore + "\n" + textAfter;
           
                Console.WriteLine("WARNING: Include file not found. Ignoring. ("+includeFile+")");
            }
            else
            {
                using (StreamReader sr = new StreamReader(new FileStream(includeFile, FileMode.Open, FileAccess.Read)))
                {
                    includedText = sr.ReadToEnd();
                    sr.Close();
                }

                // The surrounding newlines stop the included file's first and last lines from
                // merging with the neighbouring lines.
                mAsiInputText = textBefore + "\n" + includedText + "\n" +  textAfter;
            }
            
            // Rescanning is required because the splice shifted every later index in the text.
            includes = includeRegex.Matches(mAsiInputText);
        }       
    }
  
    /// <summary>
    /// Ensures the text ends with a newline, because the sequence pattern needs a line terminator
    /// after each sequence line. It then removes lines starting with '.' or '//' unless the next
    /// character is '!', and cuts everything from any ';' to the end of its line. Removed lines
    /// stay behind as empty lines.
    /// </summary>
    private void Cleanup()
    {
        if (!mAsiInputText.EndsWith("\n"))
        {
            mAsiInputText += "\n";
        }        

        Regex commentTokenRegex = new Regex("^[ \\t]*\\.(?!!).*$", RegexOptions.Multiline);

        mAsiInputText = commentTokenRegex.Replace(mAsiInputText, "");

        commentTokenRegex = new Regex(";.*$", RegexOptions.Multiline);
            
        mAsiInputText = commentTokenRegex.Replace(mAsiInputText, "");

        commentTokenRegex = new Regex("^[ \\t]*//(?!!).*$", RegexOptions.Multiline);

        mAsiInputText = commentTokenRegex.Replace(mAsiInputText, "");
    }    

    private void AssembleWithoutErrorChecking()
    {
        // The value may be signed and written as "12.", ".5" or "12". The name must have at least
        // two characters. For example, "define FRAME_RATE 60" stores FRAME_RATE = 60.0. None of
        // the patterns are anchored to the start of a line.
        string strParameter = "(define|def)[ \\t]+(?<Parameter>[A-Za-z_][A-Za-z0-9_]+)[ \\t]+(?<Value>[+-]?(" +
            "\\d+\\.\\d*" + 
            "|\\.\\d+" + 
            "|\\d+))";

        Regex regParameter = new Regex(strParameter, RegexOptions.Multiline);

        MatchCollection paramMatches = regParameter.Matches(mAsiInputText);

        int i, n;

        n = paramMatches.Count;

        for (i = 0; i < n; i++)
        {
            string parameterName = paramMatches[i].Groups["Parameter"].Value;

            // The first definition of a name is kept; any later definition of it only prints a
            // warning.
            if (!mParams.ContainsKey(parameterName))
            {
                mParams.Add(
                    parameterName, 
                    double.Parse(paramMatches[i].Groups["Value"].Value, CultureInfo.InvariantCulture));
            }
            else
            {
                Console.WriteLine("WARNING: Multiply-defined parameter: "+parameterName);
            }
        }

        // Time and intensity take an optional '+' but no '-', so a negative value does not match
        // and the line is skipped.
        string strLampDraw =
            "lampdraw[ \\t]+" + 
            "(?<Time>[+]?(\\d+\\.\\d*|\\.\\d+|\\d+))"+
            "[ \\t]+";
            
         strLampDraw = strLampDraw +

            "(?<Intensity>[+]?(\\d+\\.\\d*|\\.\\d+|\\d+))";
            

        Regex regLampDraw = new Regex(strLampDraw, RegexOptions.Multiline);

        MatchCollection lampDrawMatches = regLampDraw.Matches(mAsiInputText);

        lampPoints = new ArrayList(lampDrawMatches.Count);

        for (i = 0; i < lampDrawMatches.Count; i++)
        {
            double time = double.Parse(lampDrawMatches[i].Groups["Time"].Value, CultureInfo.InvariantCulture);
            double intensity = double.Parse(lampDrawMatches[i].Groups["Intensity"].Value, CultureInfo.InvariantCulture);
            
            lampPoints.Add(new LampWaveformPoint(time, intensity));
        }
        
        int j;

        // Exchange sort into ascending Time. lamp1 is updated after each swap so later comparisons
        // use the smallest time found so far. For example, times 5,2,3 become 2,5,3 at i=0, then
        // 2,3,5 at i=1. Points with equal times are not guaranteed to keep their order.
        for (i = 0; i < lampPoints.Count; i++)
        {
            LampWaveformPoint lamp1 = lampPoints[i] as LampWaveformPoint;

            for (j = i+1; j < lampPoints.Count; j++)
            {
                LampWaveformPoint lamp2 = lampPoints[j] as LampWaveformPoint;

                if (lamp2.Time < lamp1.Time)
                {
                    object o = lampPoints[i];

                    lampPoints[i] = lampPoints[j];
                    lampPoints[j] = o;

                    lamp1 = lamp2;
                }
            }
        }

        string strIllumDraw = "illumdraw[ \\t]+(?<Color>[A-Za-z_][A-Za-z0-9_]*)[ \\t]+(?<R>[0-9]+)[ \\t]+(?<G>[0-9]+)[ \\t]+(?<B>[0-9]+)";

        Regex regIllumDraw = new Regex(strIllumDraw, RegexOptions.Multiline);

        MatchCollection illumDrawMatches = regIllumDraw.Matches(mAsiInputText);

        foreach (Match m in illumDrawMatches)
        {           
            int iR = Int32.Parse(m.Groups["R"].Value);
            int iG = Int32.Parse(m.Groups["G"].Value);
            int iB = Int32.Parse(m.Groups["B"].Value);

            // Each channel is clamped to 255 because Color.FromArgb throws for values above 255.
            // Digits alone cannot be negative. For example, "illumdraw red 300 0 10" stores opaque
            // (255,0,10) as a packed ARGB int.
            if (iG > 255)
            {
                iG = 255;
            }

            if (iR > 255)
            {
                iR = 255;
            }

            if (iB > 255)
            {
                iB = 255;
            }

            illuminatorRgbs.Add(m.Groups["Color"].Value, Color.FromArgb(255, iR, iG, iB).ToArgb());
        }

        string strIllumAux = "illumaux[ \\t]+(?<Color>[A-Za-z_][A-Za-z0-9_]*)[ \\t]+(?<Value>[0-9]+)";

        Regex regIllumAux = new Regex(strIllumAux, RegexOptions.Multiline);

        MatchCollection illumAuxMatches = regIllumAux.Matches(mAsiInputText);

        foreach (Match m in illumAuxMatches)
        {
            illuminatorAuxs.Add(m.Groups["Color"].Value, Int32.Parse(m.Groups["Value"].Value));
        }

        // Keys join the colour and relative bit text with '-', e.g. "bitmap red 3 17" maps "red-3"
        // to 17. The relative bit stays as text, so "03" and "3" make different keys.
        string strBitmap =
            "(bitmap|bitm)[ \\t]+" +
            "(?<Color>[A-Za-z_][A-Za-z0-9_]*)[ \\t]+" +
            "(?<RelBit>\\d+)[ \\t]+" + 
            "(?<AbsBit>\\d+)";
        
        Regex regBitmap = new Regex(strBitmap, RegexOptions.Multiline);

        MatchCollection bitmapMatches = regBitmap.Matches(mAsiInputText);

        foreach (Match m in bitmapMatches)
        {
             mBitmapDictionary.Add(
                m.Groups["Color"].Value+"-"+m.Groups["RelBit"].Value, 
                Int32.Parse(m.Groups["AbsBit"].Value));
        }

        // Every mapped bit starts with weight 1.0, and the bitweight lines below then overwrite
        // individual entries through the indexer.
        foreach (DictionaryEntry de in mBitmapDictionary)
        {
            mBitWeightDictionary.Add(de.Key as string, 1.0);
        }

        string strBitWeight =
            "(bitweight|bitw)[ \\t]+" +
            "(?<Color>[A-Za-z_][A-Za-z0-9_]*)[ \\t]+" +
            "(?<RelBit>\\d+)[ \\t]+" + 
            "(?<Bitw>\\+?(" +
            "\\d+\\.\\d*" +
            "|\\.\\d+" +
            "|\\d+))";

        Regex regBitw = new Regex(strBitWeight, RegexOptions.Multiline);

        MatchCollection bitwMatches = regBitw.Matches(mAsiInputText);

        foreach (Match m in bitwMatches)
        {
            mBitWeightDictionary[
                m.Groups["Color"].Value+"-"+m.Groups["RelBit"].Value] = 
                    double.Parse(m.Groups["Bitw"].Value, CultureInfo.InvariantCulture);
        }
                
        // Seq captures one or more tokens, each an optional 'G', digits and an optional
        // parenthesised suffix, each followed by a space or tab. AfterText takes the rest of the
        // line. For example, "seq red 0 1 G2(x) 3 B100 T50" gives Seq "0 1 G2(x) 3 " and AfterText
        // "B100 T50".
        string strSequence =
            "(sequence|seq)[ \\t]+" +
            "(?<Color>[A-Za-z_][A-Za-z_0-9]*)[ \\t]+" +
            "(?<Seq>(G?\\d+(\\([^)]+\\))?[ \\t]+)+)"+
            "(?<AfterText>.*)"+
            "(\\r\\n|\\n|\\r)";

        Regex regSeq = new Regex(strSequence, RegexOptions.Multiline);
                
        MatchCollection seqMatches = regSeq.Matches(mAsiInputText);

        n = seqMatches.Count;

        for (i = 0; i < n; i++)
        {
            double beginTime = 0;

            Regex regAfter = new Regex(@"B(?<Time>\d+\.\d+|\.\d+|\d+)", RegexOptions.Singleline);

            MatchCollection afterMatches = regAfter.Matches(seqMatches[i].Groups["AfterText"].Value);

            // A subsequence is kept only if AfterText contains exactly one begin time and exactly
            // one end marker; otherwise it is dropped without a warning.
            if (afterMatches.Count == 1)
            {
                beginTime = double.Parse(afterMatches[0].Groups["Time"].Value, CultureInfo.InvariantCulture); 
                              
                double endTime = 0;

                // E gives an absolute end, T a duration added to the begin time, and hang gives
                // -1, which is resolved after all lines are read. For example, B100 T50 ends at
                // 150.
                regAfter = new Regex(@"(?<EndType>E|T)(?<Time>\d+\.\d+|\.\d+|\d+)|(?<EndType>hang)", 
                                    RegexOptions.Singleline);

                afterMatches = regAfter.Matches(seqMatches[i].Groups["AfterText"].Value);

                if (afterMatches.Count == 1)
                {
                    string endType = afterMatches[0].Groups["EndType"].Value;

                    if (endType == "E")
                    {
                        endTime = double.Parse(afterMatches[0].Groups["Time"].Value, CultureInfo.InvariantCulture);
                    }
                    else if (endType == "T")
                    {
                        endTime = double.Parse(afterMatches[0].Groups["Time"].Value, CultureInfo.InvariantCulture) + beginTime;
                    }
                    else if (endType == "hang")
                    {
                        endTime = -1;
                    }

                    // Parenthesised and bracketed suffixes are removed, the text is trimmed and
                    // runs of whitespace are collapsed. Each token is then prefixed with the
                    // colour. For example, "0 1 G2(x) 3" for red becomes "red-0 red-1 red-G2
                    // red-3", keeping the G prefix.
                    string bitPattern = seqMatches[i].Groups["Seq"].Value.Trim();

                    bitPattern =  System.Text.RegularExpressions.Regex.Replace(bitPattern, @"\([^)]+\)", "");
                    bitPattern =  System.Text.RegularExpressions.Regex.Replace(bitPattern, @"\[[^\]]+\]", "");
                    bitPattern =  System.Text.RegularExpressions.Regex.Replace(bitPattern, @"^[ \t]+", "");
                    bitPattern =  System.Text.RegularExpressions.Regex.Replace(bitPattern, @"[ \t]+$", "");
                    bitPattern =  System.Text.RegularExpressions.Regex.Replace(bitPattern, @"[ \t]+", " ");

                    // Split(null) splits on whitespace. After the collapsing above there are no
                    // empty entries, and Seq always holds at least one token, so index 0 exists.
                    string[] bitPatternList = bitPattern.Split(null);
                    
                    bitPattern = "";
                    
                    int bitCount = bitPatternList.Length;

                    bitPattern = bitPattern + seqMatches[i].Groups["Color"].Value+"-"+bitPatternList[0];

                    for (j = 1; j < bitCount; j++)
                    {
                        bitPattern = bitPattern + " " + seqMatches[i].Groups["Color"].Value+"-"+bitPatternList[j];
                    }

                    mSubseqCollection.Add(new AsiInputSubsequence(bitPattern.Trim(), beginTime, endTime));
                }
            }
        }

        // Resolves hang end times. Each hang subsequence ends where the next one in collection
        // order begins. The last one ends one frame after the first subsequence's begin, e.g.
        // FRAME_RATE 60 and first begin 0 give 1000000/60 ≈ 16666.67.
        n = mSubseqCollection.Count;

        for (i = 0; i < n; i++)
        {
            if (mSubseqCollection[i].EndTime < 0)
            {
                if (i == (n-1))
                {
                    if (!mParams.ContainsKey("FRAME_RATE"))
                    {
                        Console.WriteLine("ERROR: Definition not found. (FRAME_RATE).");
                        // The whole process exits with code 1 when the last subsequence hangs and
                        // FRAME_RATE was never defined.
                        Environment.Exit(1);
                    }

                    mSubseqCollection[i].EndTime = 1000000.0 / mParams["FRAME_RATE"] + mSubseqCollection[0].BeginTime;
                }
                else
                {
                    mSubseqCollection[i].EndTime = mSubseqCollection[i+1].BeginTime;
                }
            }
        }

    }
}
