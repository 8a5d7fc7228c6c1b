/*
 * Reset instruction that carries a group number next to its time, printed as an 'rxtb' line.
 */
using System;

public class AsiFastClearResetInstruction : AsiResetInstruction
{
    private int mGroup;

    public override String ToString()
    {
        // The mnemonic, time, comma, group, ' ; ' and comment follow each other, so time 12.5 with
        // group 3 gives 'rxtb 12.5,3 ; note'.
        return( "rxtb " + AbsoluteTime.ToString() + "," + mGroup + " ; " + Comment );
    }

    public AsiFastClearResetInstruction() : base()
    {
        mGroup = 0;
    }

    public int Group
    {
        get { return( mGroup ); }
        set { mGroup = value; }
    }

    public AsiFastClearResetInstruction( double absoluteTime, int group, String comment, AuxInstructionCollection auxInstructions )
        : base( absoluteTime, comment, auxInstructions )
    {
        mGroup = group;
    }
}
