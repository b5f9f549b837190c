using System.Collections.Generic;

/// <summary>
/// What the grid and merges read from the board: cell size, spacing and the blocks placed.
/// </summary>
public interface IBoard
{
    float cubeSize { get; }
    float spacing { get; }
    IList<IBlock> history { get; }
}
