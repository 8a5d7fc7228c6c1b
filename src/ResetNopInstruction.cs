/// <summary>
/// A reset instruction that adds nothing, passing every constructor argument to the base.
/// </summary>
public class ResetNopInstruction : AsiResetInstruction  {
	public ResetNopInstruction(double time, string comments, AuxInstructionCollection auxInstructions) : base(time, comments, auxInstructions) {
	}
}
