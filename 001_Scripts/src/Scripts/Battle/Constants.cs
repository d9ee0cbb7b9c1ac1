/*
 * Holds fixed battle constants; here the board's cubes per row.
 */
namespace Battle
{
	public static class Constants
	{
		// 棋盘每行(列)的地块数, 坐标 0-127
		public const int CUBES_PER_ROW = 128;
	}
}
