/*
 * Data holders for parsed timing subsequences. AsiInputSubsequence keeps a space-separated list of
 * "Color-Bit" tokens with begin and end times; its setters let AsiInputFile fill in end times
 * after parsing. The collection and dictionary classes are typed wrappers over CollectionBase and
 * DictionaryBase. The collection can also count how often a bit appears across all subsequences.
 */
using System;
using System.Collections;

public class AsiInputSubsequence
{
    private string mBitPattern;
    private double mBeginTime;
    private double mEndTime;

    public AsiInputSubsequence(string bitPattern, double beginTime, double endTime)
    {
        mBeginTime = beginTime;
        mBitPattern = bitPattern;
        mEndTime = endTime;
    }

    public string BitPattern
    {
        get{ return mBitPattern; }
        set{ mBitPattern = value; }
    }

    public double BeginTime
    {
        get{ return mBeginTime; }
        set{ mBeginTime = value; }
    }

    public double EndTime
    {
        get{ return mEndTime; }
        set{ mEndTime = value; }
    }
}

public struct BeginEndPair
{
    public double begin;
    public double end;

    public override string ToString()    
    {
        return "("+begin.ToString()+","+end.ToString()+")";
    }

    public BeginEndPair(double begin, double end)
    {
        this.begin = begin;
        this.end = end;
    }
}

public class AsiInputSubsequenceCollection : CollectionBase
{
    public AsiInputSubsequence this[int index]
    {
        get
        {
            return (AsiInputSubsequence)List[index];
        }
        set
        {
            List[index] = value;
        }
    }

    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        foreach (AsiInputSubsequence s in this)
        {
            sb.Append(s.ToString()).Append(Environment.NewLine);
        }

        // Trim drops the final newline, so a collection with one item prints no line break.
        return sb.ToString().Trim();
    }

    public int Add(AsiInputSubsequence subsequence)
    {
        return List.Add(subsequence);
    }

    /// <summary>
    /// Counts every token across all subsequences that equals bit, after "-G" is rewritten to "-",
    /// so grouped and plain uses of a bit count alike. For example, patterns "red-1 red-G2" and
    /// "red-2" give 2 for "red-2".
    /// </summary>
    public int GetNumberOfSplits(string bit)
    {
        int bitSplits = 0;

        foreach (AsiInputSubsequence s in this)
        {
            string seq = s.BitPattern.Replace("-G", "-");

            string[] bits = seq.Split();

            foreach (string str in bits)
            {
                if (str == bit)
                {
                    bitSplits++;
                }
            }
        }

        return bitSplits;
    }
}

public class SubsequenceTimingDictionary : DictionaryBase
{
    public BeginEndPair this[string key]
    {
        get
        {
            return (BeginEndPair)Dictionary[key];
        }
        set
        {
            Dictionary[key] = value;
        }
    }

    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        foreach (DictionaryEntry de in this)
        {
            sb.Append(de.Key+" : "+de.Value.ToString()).Append(Environment.NewLine);
        }

        return sb.ToString();
    }

    public void Add(string key, BeginEndPair val)
    {
        // The underlying Hashtable throws ArgumentException when the key is already present; the
        // indexer setter overwrites instead.
        Dictionary.Add(key, val);
    }

}
