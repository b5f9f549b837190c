/*
 * Builds random letter pieces from a configured table of block types, each with a draw weight,
 * score and sprite. Init must run first, because it keys each table entry by its array position.
 * Both Generate overloads draw those keys by weight, instantiate a block prefab per draw and add
 * it to a freshly instantiated piece. The parameterless overload inspects the board and tray to
 * keep vowels near a set share of all blocks. The pool overload draws from caller-supplied types
 * without repeating an entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PieceGenerator : ScriptableObject, IPieceGenerator
{

  const string PARSE_WEIGHTS_DICTIONARY_KEY = "parse_weights_dictionary";


  public GameObject piecePrefab;
  public GameObject blockPrefab;
  public int doublePieceSpawnIndex;

  [System.Serializable]
  public struct Data
  {
    public BlockType blockType;
    public int weight;
    public int score;
    public Sprite sprite;
  }

  public Data[] data;

  Dictionary<int, Data> _pieceDescriptionsWithIDs;

  BlockType[] _vowels = new BlockType[] { BlockType.A, BlockType.E, BlockType.I, BlockType.O, BlockType.U };
  BlockType[] _consonants = new BlockType[] { BlockType.B, BlockType.C, BlockType.D, BlockType.F, BlockType.G, BlockType.H,
                                            BlockType.J, BlockType.K, BlockType.L, BlockType.M, BlockType.N, BlockType.P,
                                            BlockType.Q, BlockType.R, BlockType.S, BlockType.T, BlockType.V, BlockType.W,
                                            BlockType.X, BlockType.Y, BlockType.Z };

  MessageBus _messageBus;
  int _currentPieceCountIndex = 0;
  
  public void Init(MessageBus messageBus)
  {
    _messageBus = messageBus;

    // IndexOf returns the first equal entry, so two identical Data entries get the same key and
    // ToDictionary throws on the duplicate.
    _pieceDescriptionsWithIDs = data.ToDictionary(d => System.Array.IndexOf(data, d), d => d);
  }

  public IPiece Generate()
  {
    // The post-increment compares the old count plus one. For example, with doublePieceSpawnIndex
    // 3 the counter goes 1, then 2, and on the third call it matches and resets to 0.
    bool isDoubleSpawnIndex = _currentPieceCountIndex++ + 1 == doublePieceSpawnIndex;
    if (isDoubleSpawnIndex) {
      _currentPieceCountIndex = 0;
    }


    int numBlocks = 2;



    var pieceGO = Instantiate(piecePrefab);
    var piece = pieceGO.GetComponent<Piece>();
    piece.Init(_messageBus);
    var board = FindObjectOfType<Board>();
    // These are the occupied grid cells. The query is deferred, so each Count below runs it again.
    var usedBlocks = board.grid.GetGridBlocks()
      .FlattenArray()
      .Where(gb => gb.HasElement());




    // Counts the vowels in pieces still waiting in the tray plus the letters already placed on the
    // board.
    int vowelCount =
      board.pieceTray.pieces
        .Select(p => p.blocks)
        .SelectMany(bs => bs)
        .Select(b => b.type)
        .Where(t => _vowels.Contains(t))
        .Count() +
      usedBlocks.Select(gb => gb.element.GetBlock().type)
        .Where(t => _vowels.Contains(t))
        .Count();

    int usedBlocksCount = usedBlocks.Count();

    int totalBlockCount =
      board.pieceTray.pieces
        .Select(p => p.blocks)
        .SelectMany(bs => bs)
        .Count() +
      usedBlocksCount;


    for (int i = 0; i < numBlocks; i++)
    {
      Dictionary<int, int> validWeightSet;
      // Draws a vowel while vowels make up under 37% of all blocks, or when there are no blocks
      // yet. For example, 3 vowels among 10 blocks gives 0.3, so a vowel is drawn. The counters
      // are bumped so the second block sees the first.
      if (totalBlockCount == 0 || (float)vowelCount / totalBlockCount < 0.37f)
      {
        validWeightSet = _pieceDescriptionsWithIDs
            .Where(pair => _vowels.Contains(pair.Value.blockType))
            .ToDictionary(pair => pair.Key, pair => pair.Value.weight);
        vowelCount++;
      }
      else
      {
        validWeightSet = _pieceDescriptionsWithIDs
            .Where(pair => _consonants.Contains(pair.Value.blockType))
            .ToDictionary(pair => pair.Key, pair => pair.Value.weight);
      }
      var index = GetWeightedRandom(validWeightSet);
      BlockType type = _pieceDescriptionsWithIDs[index].blockType;
      int score = _pieceDescriptionsWithIDs[index].score;
      IBlock block = GenerateBlock();
      block.SetType(type, score);
      block.letterRenderer.sprite = _pieceDescriptionsWithIDs[index].sprite;
      piece.AddBlock(block);
      totalBlockCount++;
    }

    if (numBlocks == 2)
    {
      // The float range runs from 0 to 100, so a value below 50 rotates the piece about half the
      // time.
      float randomFloat = Random.Range(0f, 100f);
      if (randomFloat < 50f) {
        piece.Rotate();
      }
    }


    return piece;
  }

  public IPiece Generate(IEnumerable<BlockType> typePool, PieceType? pieceType)
  {
    // Determine number of blocks to generate
    int blockCount = 1;
    // An explicit piece type fixes the size. Otherwise the piece has two blocks and the
    // double-spawn counter advances.
    if (pieceType != null)
    {
      blockCount = pieceType == PieceType.SINGLE ? 1 : 2;
    }
    else
    {
      bool isDoubleSpawnIndex = _currentPieceCountIndex++ + 1 == doublePieceSpawnIndex;
      if (isDoubleSpawnIndex)
        _currentPieceCountIndex = 0;
      blockCount = 2;
    }

    // Every block needs its own pool entry, so a pool smaller than the block count yields null,
    // which the tray treats as no spawn.
    if (typePool != null && typePool.Count() < blockCount)
    {
      Debug.LogWarning("Not enough types in pool: " + typePool.Count());
      return null;
    }

    // Generate Pieces
    var pieceGO = Instantiate(piecePrefab);
    var piece = pieceGO.GetComponent<Piece>();
    piece.Init(_messageBus);

    Dictionary<int, int> validWeightSet = null;
    if (typePool != null)
    {
      // Keeps only the table entries whose type appears in the pool. A null pool allows every
      // entry.
      validWeightSet = _pieceDescriptionsWithIDs
        .Where(pair => typePool.Contains(pair.Value.blockType))
        .ToDictionary(pair => pair.Key, pair => pair.Value.weight);
    }
    else
    {
      validWeightSet = _pieceDescriptionsWithIDs
        .ToDictionary(pair => pair.Key, pair => pair.Value.weight);
    }


    for (int i = 0; i < blockCount; i++)
    {
      // check to see if out of blocks
      if (validWeightSet.Count == 0)
        break;

      var index = GetWeightedRandom(validWeightSet);
      BlockType type = _pieceDescriptionsWithIDs[index].blockType;
      int score = _pieceDescriptionsWithIDs[index].score;
      IBlock block = GenerateBlock();
      block.SetType(type, score);
      piece.AddBlock(block);

      // Removing the drawn key keeps one piece's blocks distinct. The empty check above stops
      // early and leaves a smaller piece if entries run out.
      validWeightSet.Remove(index);
    }

    if (blockCount == 2)
    {
      float randomFloat = Random.Range(0f, 100f);
      if (randomFloat < 50f) {
        piece.Rotate();
      }
    }

    return piece;
  }

  IBlock GenerateBlock()
  {
    var blockGO = Instantiate(blockPrefab);
    var block = blockGO.GetComponent<Block>();
    block.Init(_messageBus);
    return block;
  }

  /// <summary>
  /// Subtracts each weight from the roll until the roll falls inside one. For example, with weights
  /// {0:2, 1:5} the sum is 7, and a roll of 4 passes key 0 (leaving 2) and lands on key 1. The
  /// integer roll stays below the sum, so a positive total returns a key. If every weight is zero,
  /// no key matches and the method throws.
  /// </summary>
  int GetWeightedRandom(Dictionary<int, int> weights)
  {
    int sum = weights.Aggregate(0, (total, pair) => total + pair.Value);
    int random = Random.Range(0, sum);

    foreach (var pair in weights)
    {
      if (random < pair.Value)
        return pair.Key;
      random -= pair.Value;
    }

    throw new System.Exception("Weighted random screwed up.");
  }

}
