/*
 * Holds one block's grid position and type as plain fields.
 */
namespace Assets.Scripts.Game.Data {
	public class BlockData {
		public IntVector2 position;
		public BlockType type;
	}
}
