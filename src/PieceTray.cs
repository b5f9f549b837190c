/*
 * Holds at most one piece at a time. SpawnPiece asks the generator for a piece only when the tray
 * is empty, parents it at the tray's origin, subscribes to its drag events and announces it with a
 * PIECE_SPAWN message. Init must run before spawning, since it creates the list. The drag handlers
 * hide the rotate hint while a piece is dragged and show it again on release if the tray still
 * holds a rotatable piece with more than one block.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class PieceTray : MonoBehaviour
{

  public IPieceGenerator pieceGenerator;
  public IList<IPiece> pieces { get; private set; }

  public SpriteRenderer rotateCircleSpriteRenderer;
  public Animator rotateCircleAnimator;

  private MessageBus _messageBus;

  public void Init(IPieceGenerator pieceGenerator, MessageBus messageBus)
  {
    _messageBus = messageBus;
    this.pieceGenerator = pieceGenerator;

    pieces = new List<IPiece>();
  }


  public IPiece SpawnRandomPiece()
  {
    return SpawnPiece();
  }

  public IPiece SpawnPiece(IEnumerable<BlockType> typePool = null, PieceType? type = null)
  {

    if (pieces.Count > 0)
      return null;

    // A pool routes to the pool overload, which may return null. Without a pool, the parameterless
    // overload is used and the type argument is ignored.
    var piece = typePool != null ? pieceGenerator.Generate(typePool, type) as Piece :
                                     pieceGenerator.Generate() as Piece;
    if (piece == null)
      return null;

    piece.transform.SetParent(transform);
    piece.transform.localPosition = Vector3.zero;

    rotateCircleSpriteRenderer.enabled = piece.type == PieceType.DUAL;

    if (piece.isRotationEnabled)
    {
      rotateCircleAnimator.SetBool("Rotate", true);
    }

    piece.OnDragStart += HandleOnDragStart;
    piece.OnDragEnd += HandleOnDragEnd;
    pieces.Add(piece);

    MessageBus.Event pieceSpawnEvent = new MessageBus.Event(MessageBus.Topic.PIECE_SPAWN, this, new Dictionary<string, object>{ {"piece", piece} });
    _messageBus.Publish(pieceSpawnEvent);

    return piece;
  }

  public void RemovePiece(IPiece piece)
  {
    if (pieces.Contains(piece)) {
      piece.Destroy();
      pieces.Remove(piece);
    }
  }

  void HandleOnDragEnd(object sender, EventArgs e)
  {
    if (pieces.Count > 0 && ((Piece)pieces[0]).isRotationEnabled && pieces[0].blocks.Count > 1)
    {
      rotateCircleAnimator.SetBool("Rotate", true);
      rotateCircleAnimator.transform.GetComponent<SpriteRenderer>().enabled = true;
    }
  }

  void HandleOnDragStart(object sender, EventArgs e)
  {
    rotateCircleAnimator.SetBool("Rotate", false);
    rotateCircleAnimator.transform.GetComponent<SpriteRenderer>().enabled = false;

  }
}
