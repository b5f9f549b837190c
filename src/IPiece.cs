using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece of one or two blocks that the player drags from the tray.
/// </summary>
public interface IPiece
{
    IList<IBlock> blocks { get; }
    Transform transform { get; }
    bool isRotationEnabled { get; set; }
    bool isDragEnabled { get; set; }

    void CancelDrop();
    void Destroy();
}
