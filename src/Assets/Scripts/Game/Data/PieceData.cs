/*
 * Holds a piece's block types in order plus an integer rotation.
 */
namespace Assets.Scripts.Game.Data {
	public class PieceData {
		public BlockType[] blocks;
		public int rotation;
	}
}
