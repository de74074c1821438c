/// <summary>
/// One badge stroke for undo and redo: cols[0] is the painted colour and cols[i + 1] the colour
/// spots[i] had before.
/// </summary>
public class DrawAction
{
	public int[] spots;
	public int[] cols;

	public DrawAction(int[] spots, int[] cols)
	{
		this.spots = spots;
		this.cols = cols;
	}
}
