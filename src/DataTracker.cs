/*
 * Collects per-session gameplay counters for analytics. Start subscribes once to block, piece,
 * explosion and booster topics on the message bus and starts a coroutine that adds frame time to a
 * running duration. OnEvent bumps the counter that matches each topic. SaveState and LoadState
 * copy every counter to and from the analytics part of the game save. Counting starts only in
 * Start, so events published before it are not seen here.
 */
using Assets.Scripts.Framework.SceneAttach;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Game.Data;
using System.Collections;
using UnityEngine;

public class DataTracker : MonoBehaviour, Provider, ISaveNode, MessageBus.Subscriber
{
	/// <summary>
	/// Duration is kept as float seconds and rounded up when read here; for example, 12.1 seconds
	/// reads as 13.
	/// </summary>
	public int duration { get { return Mathf.CeilToInt(_duration); } }
	public int blocksPlaced { get; private set; }
	public int blocksRemoved { get; private set; }
	public int eightsCount { get; private set; }
	public int moveCount { get; private set; }
	public int explodedBlocks { get; private set; }
	public bool didEightExploded { get; private set; }
	public int rotationCount { get; private set; }
	public int usedReplacePieceBooster { get; private set; }
	/// <summary>
	/// These three counters have public setters and no topic in OnEvent, so other code sets them
	/// directly.
	/// </summary>
	public int replacePieceBoosterClick { get; set; }
	public int forcedOnePieceCount { get; set; }
	public int doublePieceCount { get; set; }

	private float _duration;
	/// <summary>
	/// Guards Start so subscriptions and the duration coroutine are set up only once; a second call
	/// would otherwise subscribe again and start a second timer.
	/// </summary>
	private bool _isInitialized;

	public void Start()
	{
		if (!_isInitialized)
		{
			var messageBus = MergedServiceProvider.GetService<MessageBus>();
			messageBus.Subscribe(MessageBus.Topic.BLOCK_PLACE, this);
			messageBus.Subscribe(MessageBus.Topic.BLOCK_DESTROY, this);
			messageBus.Subscribe(MessageBus.Topic.BLOCK_LEVELUP, this);
			messageBus.Subscribe(MessageBus.Topic.PIECE_PLACE, this);
			messageBus.Subscribe(MessageBus.Topic.EIGHT_EXPLODE, this);
			messageBus.Subscribe(MessageBus.Topic.PIECE_ROTATE, this);
			messageBus.Subscribe(MessageBus.Topic.BOOSTER_PIECE_REPLACE, this);

			StartCoroutine(DurationTracker());
			_isInitialized = true;
		}
	}

	IEnumerator DurationTracker()
	{
		while (true)
		{
			// Adds one frame's deltaTime per frame, so frames with zero deltaTime, such as with
			// timeScale at zero, add nothing.
			_duration += Time.deltaTime;
			yield return null;
		}
	}

	public bool SaveState(ref GameData gameData)
	{
        // Each save builds a new AnalyticsData and replaces the old one; the raw float duration is
        // stored, not the rounded value.
        gameData.analytics = new AnalyticsData()
		{
            blocksPlaced = blocksPlaced,
            blocksRemoved = blocksRemoved,
            didEightExploded = didEightExploded,
            duration = _duration,
            eightsCount = eightsCount,
            explodedBlocks = explodedBlocks,
            moveCount = moveCount,
            rotationCount = rotationCount,
            usedReplacePieceBooster = usedReplacePieceBooster,
            forcedOnePieceCount = forcedOnePieceCount,
            doublePieceCount = doublePieceCount,
            replacePieceBoosterClick = replacePieceBoosterClick
		};
		return true;
	}

	public bool LoadState(GameData gameData)
	{
        // Overwrites every counter, and the running coroutine keeps adding to the loaded duration.
        AnalyticsData analytics = gameData.analytics;

        blocksPlaced = analytics.blocksPlaced;
        blocksRemoved = analytics.blocksRemoved;
        didEightExploded = analytics.didEightExploded;
        _duration = analytics.duration;
        eightsCount = analytics.eightsCount;
        explodedBlocks = analytics.explodedBlocks;
        moveCount = analytics.moveCount;
        rotationCount = analytics.rotationCount;
        usedReplacePieceBooster = analytics.usedReplacePieceBooster;
        forcedOnePieceCount = analytics.forcedOnePieceCount;
        doublePieceCount = analytics.doublePieceCount;
        replacePieceBoosterClick = analytics.replacePieceBoosterClick;
		return true;
	}

	public void OnEvent(MessageBus.Event anEvent)
	{
		switch(anEvent.topic)
		{
			case MessageBus.Topic.BLOCK_PLACE:
				blocksPlaced++;
				break;

			case MessageBus.Topic.BLOCK_DESTROY:
				blocksRemoved++;
				break;

			case MessageBus.Topic.BLOCK_LEVELUP:
				// Only level-ups that produce a block of type H are counted in eightsCount.
				IBlock block = (IBlock)anEvent.data["new_block"];
				if (block.type == BlockType.H)
				{
					eightsCount++;
				}
				break;

			case MessageBus.Topic.PIECE_PLACE:
				moveCount++;
				break;

			case MessageBus.Topic.EIGHT_EXPLODE:
				if (!didEightExploded)
				{
					didEightExploded = true;
				}

				IBlock[] explodedBlocks = anEvent.data["explodedBlocks"] as IBlock[];

				// Moves the exploded blocks from blocksRemoved to explodedBlocks; with
				// blocksRemoved at 10 and 3 exploded blocks, blocksRemoved becomes 7 and
				// explodedBlocks grows by 3.
				blocksRemoved -= explodedBlocks.Length;
				// The this qualifier is needed because the local array above shadows the property
				// name.
				this.explodedBlocks += explodedBlocks.Length;

				break;

            case MessageBus.Topic.PIECE_ROTATE:
                rotationCount++;
                break;

            case MessageBus.Topic.BOOSTER_PIECE_REPLACE:
            	usedReplacePieceBooster++;
            	break;

			default:
				break;
		}
	}

	public void Awake() { }
	public void Destroy() { }
}
