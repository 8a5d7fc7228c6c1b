/*
 * Reset instruction without a group number, printed as 'rst' with its time and comment.
 */
using System;

public class AsiGlobalResetInstruction : AsiResetInstruction
{
    public override String ToString()
    {
        return( "rst " + AbsoluteTime.ToString() + " ; " + Comment );
    }

    public AsiGlobalResetInstruction() : base() {}

    public AsiGlobalResetInstruction( double absoluteTime, String comment, AuxInstructionCollection auxInstructions )
        : base( absoluteTime, comment, auxInstructions ) {}
}
