using System.Collections;

namespace Boosters {
    /// <summary>
    /// The replace-piece booster: swaps the tray's piece for a new one.
    /// </summary>
    public class ChangePieceAction : IAction {
        public System.Action callback { get; set; }
        public object returnValue { get; private set; }
        public int priority { get { return 0; } }

        private readonly PieceTray _tray;

        public ChangePieceAction(PieceTray tray) {
            _tray = tray;
        }

        public IEnumerator Execute() {
            if (_tray.pieces.Count > 0) {
                _tray.RemovePiece(_tray.pieces[0]);
            }

            // One frame for the old piece to leave the scene before the new one appears.
            yield return null;

            _tray.SpawnPiece();
            MergedServiceProvider.GetService<MessageBus>().Publish(new MessageBus.Event(MessageBus.Topic.BOOSTER_PIECE_REPLACE, this, null));

            if (callback != null) {
                callback();
            }
        }
    }
}
