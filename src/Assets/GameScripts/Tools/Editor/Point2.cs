// A pair of grid steps (the editor cursor's move history).
public class Point2
{
	/// <summary>
	/// x is the column step (dx), y the line step (dy).
	/// </summary>
	public int x;
	public int y;

	public Point2(int _x, int _y)
	{
		x = _x;
		y = _y;
	}
}
