/*
 * Holds merge count, raw score and coins as plain integers.
 */
namespace Assets.Scripts.Game.Data {
	public class ScoreData {
		public int merges;
		public int rawScore;
		public int coins;
	}
}
