/*
 * These tests check game rules by publishing events on the message bus and reading the board,
 * recorded events and services. The bus, board and the helpers NewBlock, Put, Cell, Letter, Tray
 * and Record come from the GameRuleTest base class. Scoring, the data tracker, merge and explosion
 * actions each react to bus events. The vowel share of the piece generator is checked from draws
 * over a set board and tray. Coroutines run either through the engine's clock ("wait") or are
 * stepped to their end by Run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Game.Data;
using GridSystem;
using UnityEngine;
using Xunit;

public class PlayRuleTests : GameRuleTest
{
    /// <summary>
    /// Draw uses this set to label each block of a piece as V (vowel) or C (consonant).
    /// </summary>
    private static readonly BlockType[] vowels = { BlockType.A, BlockType.E, BlockType.I, BlockType.O, BlockType.U };

    private void Publish(MessageBus.Topic topic, object origin = null, string key = null, object value = null)
    {
        // One optional key and value become the event data; a null key publishes the event with
        // null data.
        bus.Publish(new MessageBus.Event(topic, origin, key == null ? null : new Dictionary<string, object> { { key, value } }));
    }

    [Fact]
    public void WordScoreDoublesForFourLettersAndTriplesForFive()
    {
        IScoreManager scores = MergedServiceProvider.GetService<IScoreManager>();
        // The same service is read as the interface for rawScore and as the concrete class for
        // coins, merges and finalScore.
        ScoreManager manager = (ScoreManager)scores;
        Recorder recorder = Record(MessageBus.Topic.SCORE_UPDATE);

        // Letter sums 9, 10 and 15.
        int[][] words = { new[] { 2, 3, 4 }, new[] { 2, 3, 1, 4 }, new[] { 1, 2, 3, 4, 5 } };
        // Trace: 2+3+4 = 9 for three letters; 2+3+1+4 = 10, doubled to 20; 1+2+3+4+5 = 15, tripled
        // to 45.
        int[] expected = { 9, 20, 45 };
        for (int i = 0; i < words.Length; i++)
        {
            int before = scores.rawScore, coinsBefore = manager.coins;
            // Every block is a Q carrying the given score, and the word string stays "qqq"
            // whatever its length, so points come from the blocks.
            IBlock[] blocks = words[i].Select(score => NewBlock(BlockType.Q, score)).ToArray();
            bus.Publish(new MessageBus.Event(MessageBus.Topic.WORD_FOUND, board,
                new Dictionary<string, object> { { "blocks", blocks }, { "word", "qqq" } }));
            Assert.Equal(expected[i], scores.rawScore - before);
            // Coins rise by the same amount as the score for each word.
            Assert.Equal(expected[i], manager.coins - coinsBefore);
            // The latest SCORE_UPDATE event carries the running total, not the word's points.
            Assert.Equal(scores.rawScore, (int)recorder.events.Last().data["score"]);
        }
        Assert.Equal(3, manager.merges);
        // One merge per word, and 9 + 20 + 45 = 74.
        Assert.Equal(74, manager.finalScore);
    }

    [Fact]
    public void PieceGeneratorDrawsAVowelBelowAThirtySevenPercentShare()
    {
        PieceGenerator generator = Object.Instantiate(Resources.Load<PieceGenerator>("PieceGenerator"));
        // The generator comes from the PieceGenerator resource and listens on the test's bus.
        generator.Init(bus);
        // Nothing on the board or in the tray: a vowel, then 1/1 a consonant.
        board.pieceTray.RemovePiece(board.pieceTray.pieces[0]);
        // Draw destroys each piece after reading it, so each draw here starts from the same board
        // and tray.
        Assert.Equal("VC", Draw(generator));
        // SpawnPiece refills the tray, and Tray then sets that piece's blocks to B and C.
        board.pieceTray.SpawnPiece();
        // The tray piece counts too: two consonants.
        Tray(BlockType.B, BlockType.C);
        // Board: 3 vowels among 8, so 3 of 10 blocks in all.
        BlockType[] laid = { BlockType.A, BlockType.E, BlockType.I, BlockType.D, BlockType.F, BlockType.G, BlockType.H, BlockType.K };
        // Block i goes to column i % 5, row i / 5 + 1: the first five on row 1, the last three on
        // row 2, e.g. i = 7 at (2,2).
        IBlock[] onBoard = laid.Select((type, i) => Put(i % 5, i / 5 + 1, type)).ToArray();

        // 3/10 draws a vowel, then 4/11 still does.
        Assert.Equal("VV", Draw(generator));
        // 4/10 draws a consonant, then 4/11 a vowel.
        onBoard[3].SetType(BlockType.O, 1);
        // 4/10 is 40 percent, at or above the mark, so a consonant; then 4/11 is below it again.
        Assert.Equal("CV", Draw(generator));
    }

    private static string Draw(PieceGenerator generator)
    {
        IPiece piece = generator.Generate();
        string kinds = string.Concat(piece.blocks.Select(b => vowels.Contains(b.type) ? "V" : "C"));
        piece.Destroy();
        return kinds;
    }

    [Fact]
    public void DataTrackerCountsPlayFromTheBusAndKeepsItInTheSave()
    {
        DataTracker tracker = MergedServiceProvider.GetService<DataTracker>();
        GameData before = new GameData();
        // A snapshot of the counts before the events; the asserts compare differences, so counts
        // from earlier play do not matter.
        tracker.SaveState(ref before);

        Publish(MessageBus.Topic.BLOCK_PLACE);
        Publish(MessageBus.Topic.BLOCK_PLACE);
        Publish(MessageBus.Topic.PIECE_PLACE);
        Publish(MessageBus.Topic.PIECE_ROTATE);
        Publish(MessageBus.Topic.BOOSTER_PIECE_REPLACE);
        for (int i = 0; i < 3; i++)
        {
            Publish(MessageBus.Topic.BLOCK_DESTROY);
        }
        Publish(MessageBus.Topic.BLOCK_LEVELUP, null, "new_block", NewBlock(BlockType.H));
        Publish(MessageBus.Topic.BLOCK_LEVELUP, null, "new_block", NewBlock(BlockType.A));
        // Exploded blocks are also reported destroyed; they move from removed to exploded.
        Publish(MessageBus.Topic.EIGHT_EXPLODE, null, "explodedBlocks", new[] { NewBlock(BlockType.B), NewBlock(BlockType.C) });
        // Advancing the clock by 2 seconds lets the tracker's duration grow by 2 to 2.5 seconds.
        phone.Run("wait 2");

        GameData after = new GameData();
        tracker.SaveState(ref after);
        AnalyticsData a = after.analytics, b = before.analytics;
        // Order: placed, moves, rotations, replace booster, removed, eights, exploded. Removed is
        // 3 destroys minus the 2 exploded blocks = 1.
        Assert.Equal(new[] { 2, 1, 1, 1, 1, 1, 2 }, new[] { a.blocksPlaced - b.blocksPlaced, a.moveCount - b.moveCount,
            a.rotationCount - b.rotationCount, a.usedReplacePieceBooster - b.usedReplacePieceBooster,
            a.blocksRemoved - b.blocksRemoved, a.eightsCount - b.eightsCount, a.explodedBlocks - b.explodedBlocks });
        Assert.True(a.didEightExploded);
        Assert.InRange(a.duration - b.duration, 2f, 2.5f);

        // Loading the earlier save puts its counts back.
        tracker.LoadState(before);
        Assert.Equal(b.blocksPlaced, tracker.blocksPlaced);
        Assert.Equal(b.explodedBlocks, tracker.explodedBlocks);
        Assert.False(tracker.didEightExploded);
    }

    [Fact]
    public void ExplosionClearsTheEightNeighboursAndTheCentre()
    {
        // Centre (1,0); neighbours (0,0) and (2,1); (0,2) and (3,0) are not.
        IBlock centre = Put(1, 0, BlockType.H);
        IBlock[] neighbours = { Put(0, 0, BlockType.A), Put(2, 1, BlockType.B) };
        Put(0, 2, BlockType.C);
        Put(3, 0, BlockType.D);
        // Recording starts before the action runs, so every event it publishes is caught.
        Recorder recorder = Record(MessageBus.Topic.EIGHT_EXPLODE, MessageBus.Topic.BLOCK_DESTROY);
        ExplosionAction action = centre.transform.gameObject.AddComponent<ExplosionAction>();
        int done = 0;
        action.callback = () => done++;

        // The explosion itself happens before the first pause in the coroutine; the asserts below
        // run before any time passes.
        board.StartCoroutine(action.Execute());

        MessageBus.Event explode = recorder.Of(MessageBus.Topic.EIGHT_EXPLODE).Single();
        Assert.Same(centre, explode.origin);
        // Both lists are sorted by type, so the order of the exploded blocks is not checked.
        Assert.Equal(neighbours.OrderBy(b => b.type), ((IBlock[])explode.data["explodedBlocks"]).OrderBy(b => b.type));
        MergeAnimation animation = Object.FindObjectOfType<MergeAnimation>();
        // The merge animation plays at the centre cell.
        Assert.Equal(Cell(1, 0).transform.position, animation.transform.position);
        // Three destroy events: the centre and its two neighbours.
        Assert.Equal(3, recorder.Of(MessageBus.Topic.BLOCK_DESTROY).Count);
        // "." marks an empty cell; the two blocks outside the ring keep their letters.
        Assert.Equal(new[] { ".", ".", ".", "D", "C" }, new[] { Letter(0, 0), Letter(1, 0), Letter(2, 1), Letter(3, 0), Letter(0, 2) });
        Assert.Equal(0, done);

        // The callback waits for the animation to go back to Idle; then the animation is gone.
        phone.Run("wait 1");
        Assert.Equal(1, done);
        Assert.Null(Object.FindObjectOfType<MergeAnimation>());
        // Only the two neighbours count as exploded; the centre does not.
        Assert.Equal(2, MergedServiceProvider.GetService<DataTracker>().explodedBlocks);
    }

    [Fact]
    public void MergeActionMergesIntoTheLastPlacedBlockUnlessAnotherMergeTookACell()
    {
        IBlock first = Put(0, 0, BlockType.A);
        IBlock mine = Put(1, 0, BlockType.B);
        IBlock other = Put(3, 3, BlockType.C);
        board.history.Add(first);
        // The last entry in the history is "mine", so the merge keeps the block at (1,0).
        board.history.Add(mine);
        Recorder recorder = Record(MessageBus.Topic.BLOCKS_MERGE);
        MergeAction action = new MergeAction(new List<GridBlock> { Cell(0, 0), Cell(1, 0) }, board, bus);
        int calls = 0;
        action.callback = () => calls++;

        // Another merge elsewhere, and this action's own merge over its cells, leave it valid.
        Publish(MessageBus.Topic.BLOCKS_MERGE, new object(), "blocks", new[] { other });
        Publish(MessageBus.Topic.BLOCKS_MERGE, action, "blocks", new[] { first });
        // Run steps the routine to its end at once, without engine time.
        Run(action.Execute());
        Assert.Equal(1, calls);
        // returnValue is the cell whose block was kept.
        Assert.Same(Cell(1, 0), action.returnValue);
        Assert.Equal(new[] { ".", "B" }, new[] { Letter(0, 0), Letter(1, 0) });
        Assert.Same(action, recorder.events.Last().origin);
        // The event lists both merged blocks in history order, with the action as origin.
        Assert.Equal(new[] { first, mine }, (IBlock[])recorder.events.Last().data["blocks"]);
        // After it runs, the action has left the BLOCKS_MERGE subscriber list.
        Assert.False(Subscribed(action));

        // One shared cell is enough: that action does nothing and leaves the bus too.
        MergeAction invalidated = new MergeAction(new List<GridBlock> { Cell(1, 0), Cell(2, 0) }, board, bus);
        invalidated.callback = () => calls++;
        // This event lists "mine", whose cell (1,0) belongs to the second action, so that action
        // becomes invalid.
        Publish(MessageBus.Topic.BLOCKS_MERGE, new object(), "blocks", new[] { other, mine });
        Run(invalidated.Execute());
        // The callback did not run for the invalid action, and the B at (1,0) is untouched.
        Assert.Equal(1, calls);
        Assert.Equal("B", Letter(1, 0));
        Assert.False(Subscribed(invalidated));
    }

    private bool Subscribed(MessageBus.Subscriber subscriber)
    {
        // Reads the bus's private subscriber table by reflection to check membership for
        // BLOCKS_MERGE.
        FieldInfo subscribers = typeof(MessageBus).GetField("subscribers", BindingFlags.NonPublic | BindingFlags.Instance);
        return ((Dictionary<MessageBus.Topic, List<MessageBus.Subscriber>>)subscribers.GetValue(bus))[MessageBus.Topic.BLOCKS_MERGE].Contains(subscriber);
    }

    private static void Run(IEnumerator routine)
    {
        // Yielded values are ignored, so the routine never waits on engine time.
        while (routine.MoveNext())
        {
        }
    }
}
