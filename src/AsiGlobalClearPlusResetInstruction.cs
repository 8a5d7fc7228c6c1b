/*
 * Reset instruction without a group number, printed as 'rht' followed by its time and comment.
 */
using System;

public class AsiGlobalClearPlusResetInstruction : AsiResetInstruction
{
    public override String ToString()
    {
        return( "rht " + AbsoluteTime.ToString() + " ; " + Comment );
    }

    public AsiGlobalClearPlusResetInstruction() : base() {}

    public AsiGlobalClearPlusResetInstruction( double absoluteTime, String comment, AuxInstructionCollection auxInstructions )
        : base( absoluteTime, comment, auxInstructions ) {}
}
