/*
 * Memory instruction holding only a time and a comment, printed as 'clr'. Main shifts its time by
 * CLEAR_LATENCY before sorting.
 */
using System;

public class AsiGlobalClearMemoryInstruction : AsiMemoryInstruction
{
    public AsiGlobalClearMemoryInstruction() : base() {}

    public override String ToString()
    {
        return( "clr " + AbsoluteTime.ToString() + " ; " + Comment );
    }

    public AsiGlobalClearMemoryInstruction( double absoluteTime, String comment, AuxInstructionCollection auxInstructions )
        : base( absoluteTime, comment, auxInstructions ) {}
}
