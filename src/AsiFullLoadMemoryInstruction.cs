/*
 * Memory instruction with a bit number but no group. Main adds no latency to it.
 */
using System;

public class AsiFullLoadMemoryInstruction : AsiMemoryInstruction
{
    private int mBitNumber;

    public AsiFullLoadMemoryInstruction() : base()
    {
        mBitNumber = 0;
    }

    public int Bit
    {
        get { return( mBitNumber ); }
        set { mBitNumber = value; }
    }

    public override String ToString()
    {
        // It shares the 'ldb' mnemonic with group loads and keeps a space before the comma: time
        // 12.5 with bit 3 gives 'ldb 12.5 ,3 ; note'.
        return( "ldb " + AbsoluteTime.ToString() + " ," + mBitNumber + " ; " + Comment );
    }

    public AsiFullLoadMemoryInstruction( double absoluteTime, int bitNumber, String comment, AuxInstructionCollection auxInstructions )
        : base( absoluteTime, comment, auxInstructions )
    {
        mBitNumber = bitNumber;
    }
}
