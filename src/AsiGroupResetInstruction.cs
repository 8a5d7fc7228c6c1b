/*
 * Reset instruction that targets one group, printed as 'rstb time,group ; comment'. It defaults to
 * group 0.
 */
using System;

public class AsiGroupResetInstruction : AsiResetInstruction
{
    private int mGroup;

    public override String ToString()
    {
        return( "rstb " + AbsoluteTime.ToString() + "," + mGroup + " ; " + Comment );
    }

    public AsiGroupResetInstruction( double absoluteTime, int group, String comment, AuxInstructionCollection auxInstructions )
        : base( absoluteTime, comment, auxInstructions )
    {
        mGroup = group;
    }

    public AsiGroupResetInstruction() : base()
    {
        mGroup = 0;
    }

    public int Group
    {
        get { return( mGroup ); }
        set { mGroup = value; }
    }
}
