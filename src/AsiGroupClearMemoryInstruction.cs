using System;

/// <summary>
/// Memory instruction that targets one group. Main adds CLEAR_LATENCY to its time before merging
/// and sorting.
/// </summary>
public class AsiGroupClearMemoryInstruction : AsiMemoryInstruction
{
    private int mGroup;

    public AsiGroupClearMemoryInstruction() : base()
    {
        mGroup = 0;
    }

    public int Group
    {
        get { return( mGroup ); }
        set { mGroup = value; }
    }

    public override String ToString()
    {
        // Printed as 'clrb time,group ; comment' with no space around the comma, so time 4 with
        // group 2 gives 'clrb 4,2 ; comment'.
        return( "clrb " + AbsoluteTime.ToString() + "," + mGroup + " ; " + Comment );
    }

    public AsiGroupClearMemoryInstruction( double absoluteTime, int group, String comment, AuxInstructionCollection auxInstructions )
        : base( absoluteTime, comment, auxInstructions )
    {
        mGroup = group;
    }
}
