/// <summary>
/// Holds an int mask and comment text. IsBitEnabled tests one bit as unsigned, so val 6 reports
/// bits 1 and 2.
/// </summary>
public class AuxInstruction
{
	private int val;
	private string comments;

	public AuxInstruction(int val,string comments) {
		this.val = val;
		this.comments = comments;
	}

	public AuxInstruction() {
	}

	public bool IsBitEnabled(int bit) {
		uint mask = (uint)val;
		if((mask&((uint)1<<bit))>0) {
			return true;
		} else {
			return false;
		}
	}
}
