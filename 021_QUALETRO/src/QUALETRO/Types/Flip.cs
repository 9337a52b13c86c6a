/*
 * Mirror axes; BothAxis (3) equals Horizontal (1) plus Vertical (2).
 */
namespace QUALETRO.Types
{
	public enum Flip
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2,
		BothAxis = 3
	}
}
