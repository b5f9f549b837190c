/*
 * Bundles board, score and analytics records; Game.LoadSavedGame hands it to each loader.
 */
namespace Assets.Scripts.Game.Data {
	public class GameData {
		public BoardData board;
		public ScoreData score;
		public AnalyticsData analytics;
	}
}
