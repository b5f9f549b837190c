using System.Collections.Generic;
using System.Linq;
using GridSystem;
using UnityEngine;
using Xunit;

/// <summary>
/// A game without the tutorial, with the board, the bus and ways to lay letters out.
/// </summary>
public abstract class GameRuleTest : PhoneTest
{
    protected Board board;
    protected MessageBus bus;

    protected GameRuleTest()
    {
        SkipTutorial();
        phone.Run("click play");
        board = Object.FindObjectOfType<Board>();
        bus = MergedServiceProvider.GetService<MessageBus>();
    }

    protected GridBlock Cell(int x, int y)
    {
        return board.grid.GetGridBlocks()[y][x];
    }

    protected string Letter(int x, int y)
    {
        return Cell(x, y).HasElement() ? Cell(x, y).element.GetBlock().type.ToString() : ".";
    }

    protected IBlock NewBlock(BlockType type, int score = 1)
    {
        Block block = Object.Instantiate(Resources.Load<PieceGenerator>("PieceGenerator").blockPrefab).GetComponent<Block>();
        block.Init(bus);
        block.SetType(type, score);
        return block;
    }

    /// <summary>
    /// Lays a letter on a cell as a placed one lies, without a drop.
    /// </summary>
    protected IBlock Put(int x, int y, BlockType type, int score = 1)
    {
        IBlock block = NewBlock(type, score);
        Assert.True(Cell(x, y).AddElement(block.GetGridElement()));
        return block;
    }

    /// <summary>
    /// Gives the tray piece these letters and turns it (by taps) until its second block lies right
    /// of the first (across) or below it.
    /// </summary>
    protected IPiece Tray(BlockType first, BlockType second, bool across = true)
    {
        IPiece piece = board.pieceTray.pieces[0];
        piece.blocks[0].SetType(first, 1);
        piece.blocks[1].SetType(second, 1);
        for (int i = 0; i < 4 && !Lies(piece, across); i++)
        {
            phone.Run("tap");
        }
        Assert.True(Lies(piece, across));
        return piece;
    }

    private static bool Lies(IPiece piece, bool across)
    {
        Vector3 a = piece.blocks[0].transform.position, b = piece.blocks[1].transform.position;
        return across ? Mathf.Abs(a.y - b.y) < 0.1f && b.x > a.x : Mathf.Abs(a.x - b.x) < 0.1f && b.y < a.y;
    }

    protected Recorder Record(params MessageBus.Topic[] topics)
    {
        Recorder recorder = new Recorder();
        foreach (MessageBus.Topic topic in topics)
        {
            bus.Subscribe(topic, recorder);
        }
        return recorder;
    }

    protected class Recorder : MessageBus.Subscriber
    {
        public readonly List<MessageBus.Event> events = new List<MessageBus.Event>();

        public void OnEvent(MessageBus.Event anEvent)
        {
            events.Add(anEvent);
        }

        public List<MessageBus.Event> Of(MessageBus.Topic topic)
        {
            return events.Where(e => e.topic == topic).ToList();
        }
    }
}

public class BoardRuleTests : GameRuleTest
{
    [Fact]
    public void DropOnFilledOrDisabledCellsGoesBackAndPublishesNothing()
    {
        Put(2, 2, BlockType.Q);
        Cell(0, 4).isDisabled = true;
        IPiece piece = Tray(BlockType.X, BlockType.Z);
        Vector3 home = piece.transform.position;
        Recorder recorder = Record(MessageBus.Topic.BLOCK_PLACE, MessageBus.Topic.PIECE_PLACE, MessageBus.Topic.PIECE_SPAWN, MessageBus.Topic.WORD_FOUND);

        // The second block over a filled cell, the first over a disabled one.
        foreach (string drop in new[] { "drop 1 2", "drop 0 4" })
        {
            phone.Run(drop);
            Assert.Empty(recorder.events);
            Assert.Same(piece, board.pieceTray.pieces.Single());
            Assert.True((piece.transform.position - home).magnitude < 0.01f, drop);
        }
        Assert.Equal(new[] { ".", "Q", ".", "." }, new[] { Letter(1, 2), Letter(2, 2), Letter(0, 4), Letter(1, 4) });
        Assert.Equal(1, board.grid.GetGridBlocks().SelectMany(row => row).Count(c => c.HasElement()));

        // The same piece still goes onto free cells.
        phone.Run("drop 0 0");
        Assert.Equal("XZ", Letter(0, 0) + Letter(1, 0));
        Assert.Equal(2, recorder.Of(MessageBus.Topic.BLOCK_PLACE).Count);
        Assert.Single(recorder.Of(MessageBus.Topic.PIECE_PLACE));
        Assert.NotSame(piece, board.pieceTray.pieces.Single());
    }

    [Fact]
    public void WordsInARowAndAColumnLeaveTheBoardTheLongestWinning()
    {
        // Row 2 reads C A _ _ Q; column 2 reads A R _ from the top.
        Put(0, 2, BlockType.C, 3);
        Put(1, 2, BlockType.A, 1);
        Put(4, 2, BlockType.Q, 10);
        Put(2, 0, BlockType.A, 2);
        Put(2, 1, BlockType.R, 4);
        Put(4, 4, BlockType.X, 8);
        Tray(BlockType.T, BlockType.S);
        Recorder recorder = Record(MessageBus.Topic.WORD_FOUND, MessageBus.Topic.BLOCK_DESTROY);

        phone.Run("drop 2 2");

        // "cats" beats "cat" in the row, "art" reads top to bottom; T is in both.
        List<MessageBus.Event> words = recorder.Of(MessageBus.Topic.WORD_FOUND);
        Assert.Equal(new[] { "art", "cats" }, words.Select(e => (string)e.data["word"]).OrderBy(w => w));
        Assert.All(words, e => Assert.Equal(((string)e.data["word"]).ToUpperInvariant(),
            string.Concat(((IBlock[])e.data["blocks"]).Select(b => b.type))));
        // The shared T is destroyed once.
        Assert.Equal(6, recorder.Of(MessageBus.Topic.BLOCK_DESTROY).Count);
        string letters = string.Concat(Enumerable.Range(0, 5).SelectMany(y => Enumerable.Range(0, 5).Select(x => Letter(x, y))));
        Assert.Equal("....." + "....." + "....Q" + "....." + "....X", letters);
        // Scores: (3+1+1+1) x 2 for cats, 2+4+1 for art.
        Assert.Equal(19, MergedServiceProvider.GetService<IScoreManager>().rawScore);
    }

    [Fact]
    public void NoWordLeavesTheLettersAndBringsTheNextPiece()
    {
        // "dog" lies in row 1 but takes in no dropped cell; the row reads "dogzz".
        Put(0, 1, BlockType.D);
        Put(1, 1, BlockType.O);
        Put(2, 1, BlockType.G);
        Tray(BlockType.Z, BlockType.Z);
        Recorder recorder = Record(MessageBus.Topic.WORD_FOUND, MessageBus.Topic.BLOCK_DESTROY, MessageBus.Topic.PIECE_SPAWN, MessageBus.Topic.GAME_END);

        phone.Run("drop 3 1");

        Assert.Equal("DOGZZ", string.Concat(Enumerable.Range(0, 5).Select(x => Letter(x, 1))));
        Assert.Equal(new[] { MessageBus.Topic.PIECE_SPAWN }, recorder.events.Select(e => e.topic));
        Assert.Single(board.pieceTray.pieces);
    }

    [Fact]
    public void GameEndsOnlyWhenTheNextPieceFitsNowhere()
    {
        // Free: (0,0)-(1,0) across, (4,3)-(4,4) down, (2,2) alone; Q spells nothing.
        HashSet<(int, int)> free = new HashSet<(int, int)> { (0, 0), (1, 0), (4, 3), (4, 4), (2, 2) };
        for (int y = 0; y < 5; y++)
        {
            for (int x = 0; x < 5; x++)
            {
                if (!free.Contains((x, y)))
                {
                    Put(x, y, BlockType.Q);
                }
            }
        }
        Recorder recorder = Record(MessageBus.Topic.GAME_END, MessageBus.Topic.PIECE_PLACE);

        Tray(BlockType.Q, BlockType.Q);
        phone.Run("drop 0 0");
        // The pair down column 4 still takes a turned piece.
        Assert.Equal(new[] { MessageBus.Topic.PIECE_PLACE }, recorder.events.Select(e => e.topic));

        Tray(BlockType.Q, BlockType.Q, across: false);
        phone.Run("drop 4 3");
        // A single free cell takes no two-block piece.
        Assert.Equal(new[] { MessageBus.Topic.PIECE_PLACE, MessageBus.Topic.PIECE_PLACE, MessageBus.Topic.GAME_END },
            recorder.events.Select(e => e.topic));
        Assert.Equal(".", Letter(2, 2));
    }
}
