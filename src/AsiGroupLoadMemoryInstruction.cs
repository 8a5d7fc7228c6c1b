/*
 * Memory instruction holding both a bit number and a group. Main shifts its time by
 * MEMORY_LATENCY.
 */
using System;

public class AsiGroupLoadMemoryInstruction : AsiMemoryInstruction
{
    private int mBitNumber;
    private int mGroup;

    public AsiGroupLoadMemoryInstruction() : base()
    {
        mBitNumber = 0;
        mGroup = 0;
    }

    public int Group
    {
        get { return( mGroup ); }
        set { mGroup = value; }
    }

    public int Bit
    {
        get { return( mBitNumber ); }
        set { mBitNumber = value; }
    }

    public override String ToString()
    {
        // Bit comes before group here and in the constructor, so time 8, bit 2 and group 5 give
        // 'ldb 8 ,2,5 ; comment'.
        return( "ldb " + AbsoluteTime.ToString() + " ," + mBitNumber + "," + mGroup + " ; " + Comment );
    }

    public AsiGroupLoadMemoryInstruction( double absoluteTime, int bitNumber, int group, String comment, AuxInstructionCollection auxInstructions )
        : base( absoluteTime, comment, auxInstructions )
    {
        mBitNumber = bitNumber;
        mGroup = group;
    }
}
