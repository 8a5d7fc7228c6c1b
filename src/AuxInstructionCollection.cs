/*
 * Collection of aux instructions. SmskInstruction and TmskInstruction differ from their base only
 * in type, which IsBitEnabled uses to pick the mask it tests.
 */
using System.Collections;

public class SmskInstruction : AuxInstruction
{
	public SmskInstruction(int val,string comments):base(val,comments)
	{
	}
}

public class TmskInstruction : AuxInstruction
{
	public TmskInstruction(int val,string comments):base(val,comments)
	{
	}
}

public class AuxInstructionCollection : CollectionBase
{
	public int Add(AuxInstruction instruction)
	{
		return List.Add(instruction);
	}

	public AuxInstruction this[int index]
	{
		get { return (AuxInstruction)List[index]; }
		set { List[index] = value; }
	}

	/// <summary>
	/// Returns -1 when no SmskInstruction is present; otherwise returns 1 or 0 from the last one in
	/// list order.
	/// </summary>
	public int IsBitEnabled(int bit)
	{
		SmskInstruction ins = null;
		for(int i=0;i<Count;i++){
			if(List[i] is SmskInstruction) ins = (SmskInstruction)List[i];
		}
		if(ins==null) return -1;
		if(ins.IsBitEnabled(bit)){
			return 1;
		}else{
			return 0;
		}
	}

}
