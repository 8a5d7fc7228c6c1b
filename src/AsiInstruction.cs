/*
 * Base class of the reset and memory instruction types. It holds a time, a comment and an aux
 * collection, and instances order by AbsoluteTime. Main re-times memory instructions through the
 * AbsoluteTime setter before they are merged and sorted.
 */
using System;

public class AsiInstruction : IComparable
{
    private String mComment;
    private double mAbsoluteTime;
    private AuxInstructionCollection auxInstructions;

    /// <summary>
    /// Only times are compared, so instructions with equal times compare as 0 whatever their type.
    /// An argument that is not an AsiInstruction makes the cast yield null, and reading its time
    /// then throws.
    /// </summary>
    public virtual int CompareTo( Object obj )
    {
        AsiInstruction asiInstruction = obj as AsiInstruction;
        return( mAbsoluteTime.CompareTo( asiInstruction.AbsoluteTime ));
    }

    /// <summary>
    /// A default instance starts at time 0 with an empty comment and a new empty aux collection.
    /// </summary>
    public AsiInstruction()
    {
        mComment = "";
        mAbsoluteTime = 0;
        auxInstructions = new AuxInstructionCollection();
    }

    public AsiInstruction( double time, String comment, AuxInstructionCollection auxInstructions )
    {
        mComment = comment;
        mAbsoluteTime = time;
        this.auxInstructions = auxInstructions;
    }

    public String Comment
    {
        get { return( mComment ); }
        set { mComment = value; }
    }

    public double AbsoluteTime
    {
        get { return( mAbsoluteTime ); }
        set { mAbsoluteTime = value; }
    }

    public AuxInstructionCollection AuxInstructions
    {
        get { return( auxInstructions ); }
        set { auxInstructions = value; }
    }
}
