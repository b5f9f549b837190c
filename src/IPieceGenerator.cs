using System.Collections.Generic;

/// <summary>
/// Makes the pieces the tray hands out.
/// </summary>
public interface IPieceGenerator
{
    IPiece Generate();
    IPiece Generate(IEnumerable<BlockType> typePool, PieceType? pieceType);
}
