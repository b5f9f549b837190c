/*
 * Merges a set of connected grid blocks into one, keeping the block added most recently according
 * to the board history. Each instance listens for BLOCKS_MERGE from construction until Execute,
 * and if another merge touches any of its cells in that time, it is marked invalid. Otherwise
 * Execute publishes its own BLOCKS_MERGE, destroys the other blocks and sets returnValue to the
 * surviving block's grid cell.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using GridSystem;


public class MergeAction : IAction, MessageBus.Subscriber
{
    #region Properties

    public IList<GridBlock> connectedGridBlocks { get; private set; }

    #endregion

    #region Public Variables

    public uint chainID;

    #endregion

    #region Static Variables

    /// <summary>
    /// Shared by all instances so each MergeAction gets a distinct chainID; under C#'s default
    /// unchecked arithmetic the uint wraps to 0 after uint.MaxValue.
    /// </summary>
    static uint chainIDCounter = 0;

    #endregion

    #region Private Variables

    private MessageBus _messageBus;
    private IBoard _board;
    private bool _isInvalidated;

    #endregion

    #region Constructor

    public MergeAction(IList<GridBlock> connectedGridBlocks, IBoard board, MessageBus messageBus)
    {
        chainID = chainIDCounter++;

        this.connectedGridBlocks = connectedGridBlocks;

        _messageBus = messageBus;
        _board = board;

        // Subscribes on construction and unsubscribes when Execute runs.
        _messageBus.Subscribe(MessageBus.Topic.BLOCKS_MERGE, this);
    }

    #endregion

    #region Public Methods

    public void OnEvent(MessageBus.Event anEvent)
    {
        // Events this action published itself are ignored, so it never invalidates itself.
        if (anEvent.origin == this)
            return;

        switch (anEvent.topic)
        {
            case MessageBus.Topic.BLOCKS_MERGE:

                // Publishers must store an IBlock[] under "blocks", as MergeBlocks does.
                IBlock[] blocks = (IBlock[])anEvent.data["blocks"];
                OnBlocksMerge(blocks);

                break;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// For example, if this action covers cells A, B and C and another merge includes the block on
    /// C, this action is invalidated; the first overlap is enough.
    /// </summary>
    void OnBlocksMerge(IBlock[] blocks)
    {
        var blockGridPositions = blocks.Select(b => b.GetGridElement().gridBlock);
        foreach(var gridBlock in connectedGridBlocks)
        {
            if (blockGridPositions.Contains(gridBlock))
            {
                _isInvalidated = true;
                break;
            }
        }
    }

    #endregion

    #region IAction Implementation

    public System.Action callback { get; set; }
    public object returnValue { get; private set; }
    public int priority { get { return 0; } }

    public IEnumerator Execute()
    {
        _messageBus.Unsubscribe(MessageBus.Topic.BLOCKS_MERGE, this);

        // An action invalidated by another merge does nothing: no merge and no callback.
        if (_isInvalidated)
            yield break;

        returnValue = MergeBlocks(connectedGridBlocks);

        if (callback != null)
            callback();
    }

    #endregion

    IBlock GetLastAddedBlock(IBlock[] connectedBlocks)
    {
        // Enumerable.Last throws InvalidOperationException if none of the connected blocks appears
        // in the history.
        return _board.history.Last(block => connectedBlocks.Contains(block));
    }

    GridBlock MergeBlocks(IList<GridBlock> connectedGridBlocks)
    {
        var connectedBlocks = connectedGridBlocks.Select(gb => gb.element.GetBlock()).ToArray();

        var mergeEvent = new MessageBus.Event(
            MessageBus.Topic.BLOCKS_MERGE,
            this,
            new Dictionary<string, object>
            {
                { "blocks", connectedBlocks },
                { "chainID", chainID }
            });
        // Published before any block is removed, so subscribers can still resolve each block's
        // grid cell through its GridElement.
        _messageBus.Publish(mergeEvent);

        IBlock lastAddedBlock = GetLastAddedBlock(connectedBlocks);

        foreach (var gridBlock in connectedGridBlocks)
        {
            if (gridBlock.element.GetBlock() != lastAddedBlock)
            {
                var block = gridBlock.element.GetBlock();
                gridBlock.RemoveElement();

                block.Destroy();
            }
        }

        // The surviving block stays in place, so its grid cell is the merge result.
        return lastAddedBlock.GetGridElement().gridBlock;
    }

    /// <summary>
    /// Checks the four orthogonal neighbours in +x, +y, -x, -y order and returns the first one
    /// found in remainingBlocks, or null if there is none.
    /// </summary>
    GridBlock GetNextConnectedGridBlock(GridBlock gridBlock, List<GridBlock> remainingBlocks)
    {
        int[] neighborOffsetsX = { 1, 0, -1, 0 };
        int[] neighborOffsetsY = { 0, 1, 0, -1 };

        var grid = gridBlock.grid;
        var gridPos = gridBlock.gridPosition;
        for (var i = 0; i < 4; i++)
        {
            var neighborPos = new IntVector2(gridPos.x + neighborOffsetsX[i], 
                                             gridPos.y + neighborOffsetsY[i]);
            if (!grid.IsOnGrid(neighborPos.x, neighborPos.y))
                continue;

            var neighborGridBlock = grid.GetGridBlockAtGridPosition(neighborPos);
            if (remainingBlocks.Contains(neighborGridBlock))
                return neighborGridBlock;
        }

        return null;
    }
}
