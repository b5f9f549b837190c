/*
 * Per-game counters and flags as plain public fields; a new instance starts with every number at
 * zero and the flag false.
 */
namespace Assets.Scripts.Game.Data {
	public class AnalyticsData {
		public float duration;
		public int blocksPlaced;
		public int blocksRemoved;
		public int eightsCount;
		public int moveCount;
		public int explodedBlocks;
		public bool didEightExploded;
		public int rotationCount;
		public int usedReplacePieceBooster;
		public int replacePieceBoosterClick;
		public int forcedOnePieceCount;
		public int doublePieceCount;
	}
}
