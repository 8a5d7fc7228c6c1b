/*
 * Adds no members. It sets the memory instruction types apart from the reset ones under
 * AsiInstruction.
 */
using System;

public class AsiMemoryInstruction : AsiInstruction
{
    public AsiMemoryInstruction() : base() {}

    public AsiMemoryInstruction( double absoluteTime, String comment, AuxInstructionCollection auxInstructions )
        : base( absoluteTime, comment, auxInstructions ) {}
}
