/*
 * Hands out scripted tutorial pieces in step order, one per Generate call, and returns null once
 * the steps run out. Each step's descriptions become the blocks of a single piece, and each block
 * is pinned to target grid cells through a FixedGridPosition component. The step also sets whether
 * the piece can rotate or be dragged. Pool-based generation is not supported and throws.
 */
using UnityEngine;

public class TutorialPieceGenerator : ScriptableObject, IPieceGenerator
{

  [System.Serializable]
  public class TutorialStep
  {
    [System.Serializable]
    public class Description
    {
      public BlockType type;
      public int[] targetPositionsX;
      public int[] targetPositionsY;
      public IntVector2[] targetPositions
      {
        get {
          // Pairs the X and Y arrays by index, so the Y array must be at least as long as the X
          // array.
          var values = new IntVector2[targetPositionsX.Length];
          for (int i = 0; i < targetPositionsX.Length; i++)
          {
            values[i] = new IntVector2(targetPositionsX[i], targetPositionsY[i]);
          }
          return values;
        }
      }
    }

    public Description[] data;
    public bool enableRotation;
    public bool disableDrag;
  }


  public GameObject piecePrefab;
  public GameObject blockPrefab;
  public TutorialStep[] steps;
  public MessageBus messageBus;

  int _index = 0;

  public bool hasRemainingSteps { get { return _index < steps.Length; } }

  public IPiece Generate()
  {
    if (_index < steps.Length) {
      // The post-increment advances to the next step each time a piece is made, so
      // hasRemainingSteps turns false after the last step.
      return GeneratePiece(steps[_index++]);
    } else {
      return null;
    }
  }

  public IPiece Generate(System.Collections.Generic.IEnumerable<BlockType> typePool, PieceType? pieceType)
  {
    throw new System.NotSupportedException();
  }

  IPiece GeneratePiece(TutorialStep step)
  {
    var pieceGO = Instantiate(piecePrefab);
    var piece = pieceGO.GetComponent<Piece>();
    piece.Init(messageBus);

    int cnt = 0;
    // One block is made per Description, pinned to its target grid cells.
    while (piece.blocks.Count < step.data.Length)
    {
      var currentDescription = step.data[cnt++];
      var block = GenerateBlock();
      block.SetType(currentDescription.type, 0);

      var fixedGridPosition = block.transform.gameObject.AddComponent<FixedGridPosition>();
      fixedGridPosition.positions = currentDescription.targetPositions;

      piece.AddBlock(block);
    }

    piece.isRotationEnabled = step.enableRotation;
    piece.isDragEnabled = !step.disableDrag;

    return piece;
  }

  IBlock GenerateBlock()
  {
    var blockGO = Instantiate(blockPrefab);
    var block = blockGO.GetComponent<Block>();
    block.Init(messageBus);
    return block;
  }
}
