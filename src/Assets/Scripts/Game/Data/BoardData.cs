/*
 * Groups the maxUnlockedBlock number, the block entries and one piece's data.
 */
namespace Assets.Scripts.Game.Data {
	public class BoardData {
		public int maxUnlockedBlock;
		public BlockData[] blockData;
		public PieceData pieceData;
	}
}
