using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Data;
using GridSystem;
using UnityEngine;

/// <summary>
/// The game's rules: puts dropped pieces on the grid, removes the words they spell, spawns the
/// next piece and ends the game when that piece fits nowhere.
/// </summary>
public class Board : MonoBehaviour, IBoard, ISaveNode, MessageBus.Subscriber {
    public Grid grid;
    public PieceTray pieceTray;
    public int gridSize = 5;

    public float cubeSize { get; set; }
    public float spacing { get; set; }

    /// <summary>
    /// Every block placed, oldest first.
    /// </summary>
    public IList<IBlock> history { get { return _history; } }

    private readonly List<IBlock> _history = new List<IBlock>();
    private MessageBus _messageBus;
    private Dictionary _dictionary;

    public void Init(MessageBus messageBus) {
        _messageBus = messageBus;
        grid.Init(gridSize, this);
        _dictionary = new Dictionary();
        _messageBus.Subscribe(MessageBus.Topic.PIECE_DROP, this);
    }

    /// <summary>
    /// Runs after Game's Awake has initialised the tray, so the first piece comes from whichever
    /// generator the tray holds by then.
    /// </summary>
    void Start() {
        SpawnNextPiece();
    }

    void OnDestroy() {
        if (_messageBus != null) {
            _messageBus.Unsubscribe(MessageBus.Topic.PIECE_DROP, this);
        }
    }

    public void OnEvent(MessageBus.Event anEvent) {
        IPiece piece = anEvent.origin as IPiece;
        if (anEvent.topic == MessageBus.Topic.PIECE_DROP && piece != null && pieceTray.pieces.Contains(piece)) {
            PlacePiece(piece);
        }
    }

    /// <summary>
    /// Places the piece only if every block has a free, enabled cell of its own under it;
    /// otherwise the piece goes back to the tray.
    /// </summary>
    private void PlacePiece(IPiece piece) {
        IList<IBlock> blocks = piece.blocks;
        List<GridBlock> cells = blocks.Select(b => grid.GetGridBlockAtPosition(b.transform.position)).ToList();
        if (cells.Any(c => c == null || c.HasElement() || c.isDisabled) || cells.Distinct().Count() != cells.Count) {
            piece.CancelDrop();
            return;
        }

        for (int i = 0; i < blocks.Count; i++) {
            cells[i].AddElement(blocks[i].GetGridElement());
            _history.Add(blocks[i]);
            _messageBus.Publish(new MessageBus.Event(MessageBus.Topic.BLOCK_PLACE, blocks[i], null));
        }

        // The blocks now belong to their cells, so destroying the piece leaves them on the board.
        pieceTray.RemovePiece(piece);
        _messageBus.Publish(new MessageBus.Event(MessageBus.Topic.PIECE_PLACE, piece, null));

        RemoveWords(cells);
        SpawnNextPiece();
    }

    /// <summary>
    /// Reads each row (left to right) and column (top to bottom) through the placed cells,
    /// publishes WORD_FOUND for the word found in it, then clears the words' cells.
    /// </summary>
    private void RemoveWords(IList<GridBlock> placed) {
        GridBlock[][] rows = grid.GetGridBlocks();
        IEnumerable<GridBlock[]> lines = placed.Select(c => c.gridPosition.y).Distinct().Select(y => rows[y])
            .Concat(placed.Select(c => c.gridPosition.x).Distinct().Select(x => rows.Select(row => row[x]).ToArray()));
        List<GridBlock[]> words = lines.Select(line => FindWord(line, placed)).Where(w => w != null).ToList();

        foreach (GridBlock[] word in words) {
            _messageBus.Publish(new MessageBus.Event(MessageBus.Topic.WORD_FOUND, this, new Dictionary<string, object> {
                { "blocks", word.Select(c => c.element.GetBlock()).ToArray() },
                { "word", Spell(word) }
            }));
        }

        // A cell shared by a row word and a column word is cleared once.
        foreach (GridBlock cell in words.SelectMany(w => w).Distinct()) {
            IBlock block = cell.element.GetBlock();
            cell.RemoveElement();
            block.Destroy();
        }
    }

    /// <summary>
    /// The longest run of 3 to 6 filled cells that takes in a placed cell and spells a word; on a
    /// tie the first one in reading order. Null when there is none.
    /// </summary>
    private GridBlock[] FindWord(GridBlock[] line, IList<GridBlock> placed) {
        for (int length = Mathf.Min(6, line.Length); length >= 3; length--) {
            for (int start = 0; start + length <= line.Length; start++) {
                GridBlock[] cells = line.Skip(start).Take(length).ToArray();
                if (cells.All(c => c.HasElement()) && cells.Any(placed.Contains) && _dictionary.IsValid(Spell(cells))) {
                    return cells;
                }
            }
        }
        return null;
    }

    private static string Spell(IEnumerable<GridBlock> cells) {
        return string.Concat(cells.Select(c => c.element.GetBlock().type.ToString())).ToLowerInvariant();
    }

    private void SpawnNextPiece() {
        pieceTray.SpawnPiece();
        if (pieceTray.pieces.Count > 0 && !Fits(pieceTray.pieces[0])) {
            _messageBus.Publish(new MessageBus.Event(MessageBus.Topic.GAME_END, this, null));
        }
    }

    /// <summary>
    /// A piece fits where a free cell is (for two blocks, with a free cell right of it or below
    /// it); the player may turn the piece either way.
    /// </summary>
    private bool Fits(IPiece piece) {
        for (int y = 0; y < gridSize; y++) {
            for (int x = 0; x < gridSize; x++) {
                if (IsFree(x, y) && (piece.blocks.Count < 2 || IsFree(x + 1, y) || IsFree(x, y + 1))) {
                    return true;
                }
            }
        }
        return false;
    }

    private bool IsFree(int x, int y) {
        if (!grid.IsOnGrid(x, y)) {
            return false;
        }
        GridBlock cell = grid.GetGridBlockAtGridPosition(new IntVector2(x, y));
        return !cell.HasElement() && !cell.isDisabled;
    }

    #region ISaveNode

    public bool SaveState(ref GameData gameData) {
        if (gameData.board == null) {
            gameData.board = new BoardData();
        }
        gameData.board.blockData = grid.GetGridBlocks().SelectMany(row => row).Where(gb => gb.HasElement())
            .Select(gb => new Assets.Scripts.Game.Data.BlockData { position = gb.gridPosition, type = gb.element.GetBlock().type })
            .ToArray();
        return true;
    }

    /// <summary>
    /// Puts the saved blocks back on their cells, made from the piece generator's block prefab and
    /// letter data.
    /// </summary>
    public bool LoadState(GameData gameData) {
        if (gameData.board == null || gameData.board.blockData == null) {
            return false;
        }

        PieceGenerator generator = Resources.Load<PieceGenerator>("PieceGenerator");
        foreach (var saved in gameData.board.blockData) {
            PieceGenerator.Data letter = generator.data.First(d => d.blockType == saved.type);
            Block block = Instantiate(generator.blockPrefab).GetComponent<Block>();
            block.Init(_messageBus);
            block.SetType(saved.type, letter.score);
            block.letterRenderer.sprite = letter.sprite;
            grid.GetGridBlockAtGridPosition(saved.position).AddElement(block.GetGridElement());
            _history.Add(block);
        }
        return true;
    }

    #endregion
}
