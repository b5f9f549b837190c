/*
 * Keeps the score for a game. Start subscribes to WORD_FOUND, and each found word sums its blocks'
 * scores, adds a bonus for longer words, and adds the result to both coins and the raw score.
 * Every raw score change publishes SCORE_UPDATE. finalScore applies the multiplier given to Init.
 * Merges, raw score and coins move to and from the save through SaveState and LoadState.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Framework.SceneAttach;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Game.Data;
using UnityEngine;

public class ScoreManager : Provider, ISaveNode, IScoreManager, MessageBus.Subscriber
{
    public int merges { get; private set; }
    private int _rawScore;
    public int rawScore
    {
        get { return _rawScore; }
        private set
        {
            _rawScore = value;
            // Publishing uses _messageBus, so Start must run before rawScore is set, LoadState
            // included.
            PublishScoreUpdate();
        }
    }
    public float scoreMultiplier { get; private set; }
    /// <summary>
    /// Rounds up; a raw score of 105 with a multiplier of 1.5 gives 157.5, reported as 158.
    /// </summary>
    public long finalScore { get { return Mathf.CeilToInt(rawScore * scoreMultiplier); } }

    public int coins { get; private set; }

    private Dictionary<uint, List<IBlock[]>> _chainCounts = new Dictionary<uint, List<IBlock[]>>();
    private MessageBus _messageBus;

    public void Init(float scoreMultiplier)
    {
        // Until Init runs, the multiplier is the float default 0, so finalScore reads 0.
        this.scoreMultiplier = scoreMultiplier;
    }

    public bool SaveState(ref GameData gameData)
    {
        gameData.score = new ScoreData()
        {
            merges = merges,
            rawScore = rawScore,
            coins = coins
        };

        return true;
    }

    public bool LoadState(GameData gameData)
    {
        merges = gameData.score.merges;
        rawScore = gameData.score.rawScore;
        coins = gameData.score.coins;
        return true;
    }

    public void Awake() { }

    public void Start()
    {
        _messageBus = MergedServiceProvider.GetService<MessageBus>();
        _messageBus.Subscribe(MessageBus.Topic.WORD_FOUND, this);
    }

    public void Destroy() { }

    public void OnEvent(MessageBus.Event anEvent)
    {
        switch (anEvent.topic)
        {
            case MessageBus.Topic.WORD_FOUND:
                IBlock[] wordBlocks = (IBlock[])anEvent.data["blocks"];

                OnWordFound(wordBlocks);
                break;
        }
    }

    private void OnWordFound(IBlock[] blocks)
    {
        int word_score = 0;
        foreach (IBlock block in blocks)
        {
            word_score += block.score;
        }

        // Four-block words score double and five-block words triple; blocks scoring 1, 2, 3 and 4
        // give 10, doubled to 20. Other lengths are unchanged.
        if (blocks.Length == 4)
        {
            word_score *= 2;
        }
        else if (blocks.Length == 5)
        {
            word_score *= 3;
        }

        coins += word_score;
        rawScore += (word_score);
        merges++;
    }

    private int CalculateScore(IList<IBlock> mergedBlocks)
    {
        BlockType type = mergedBlocks.First().type;
        int chain = mergedBlocks.Count;
        return chain * (int)type;
    }

    private void PublishScoreUpdate()
    {
        var message = new MessageBus.Event(MessageBus.Topic.SCORE_UPDATE, this, new Dictionary<string, object>()
        {
            {"score", _rawScore}
        });

        _messageBus.Publish(message);
    }
}
