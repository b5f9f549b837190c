using UnityEngine;

/// <summary>
/// One letter block, in a piece or on the grid.
/// </summary>
public interface IBlock
{
    BlockType type { get; }
    int score { get; }
    Transform transform { get; }
    SpriteRenderer letterRenderer { get; }

    void SetType(BlockType type, int score);
    void RotateDots(int rotation);
    void ShowShadow();
    void HideShadow();
    void Destroy();
}
