/*
 * Adds no members. It sets the reset instruction types apart from the memory ones under
 * AsiInstruction.
 */
using System;

public class AsiResetInstruction : AsiInstruction
{
    public AsiResetInstruction() : base() {}

    public AsiResetInstruction( double absoluteTime, String comment, AuxInstructionCollection auxInstructions )
        : base( absoluteTime, comment, auxInstructions ) {}
}
