/*
 * Load instruction holding a bit and a group. Main treats it like a group load and adds
 * MEMORY_LATENCY to it, not CLEAR_LATENCY.
 */
using System;

public class AsiGroupLoadWithEmbeddedClearMemoryInstruction : AsiMemoryInstruction
{
    private int mBit;
    private int mGroup;

    public override String ToString()
    {
        // Printed as 'ldbc time,bit,group ; comment', without the space that 'ldb' puts before its
        // first comma. For example, 'ldbc 8,2,5 ; comment'.
        return( "ldbc " + AbsoluteTime.ToString() + "," + mBit + "," + mGroup + " ; " + Comment );
    }

    public  AsiGroupLoadWithEmbeddedClearMemoryInstruction() : base()
    {
        mBit = 0;
        mGroup = 0;
    }

    public AsiGroupLoadWithEmbeddedClearMemoryInstruction( double absoluteTime, int bitNumber, int group, String comment, AuxInstructionCollection auxInstructions )
        : base( absoluteTime, comment, auxInstructions )
    {
        mBit = bitNumber;
        mGroup = group;
    }

    public int Bit
    {
        get { return( mBit ); }
        set { mBit = value; }
    }
    public int Group
    {
        get { return( mGroup ); }
        set { mGroup = value; }
    }
}
