/*
 * Drives the first-play tutorial on a board. The constructor checks two flags saved in the DB
 * service. If the explosion tutorial is unfinished it listens for piece placements. If the initial
 * tutorial is unfinished it prepares the screen mask, a finger pointer and a scripted piece
 * generator that replaces the tray's. For each spawned piece it enables only the grid cells that
 * piece lists, highlights them and the tray through the mask, and plays a tap or drag gesture. A
 * rotation unlocks dragging, and a placement with no steps left ends the tutorial, saves its flag
 * and removes the pointer.
 */
using System;
using System.Linq;
using Assets.Scripts.Framework.Services;
using GridSystem;
using UnityEngine;

public class TutorialEngine : MessageBus.Subscriber
{
    private const string INITIAL_TUTORIAL_FINISHED_KEY = "initial_tutorial_finished";
    private const string EXPLOSION_TUTORIAL_FINISHED_KEY = "explosion_tutorial_finished";

	private Board _board;
	private MessageBus _messageBus;
	private UIMaskComponent _mask;
	private TutorialPieceGenerator pieceGenerator;
	private Finger _finger;

	/// <summary>
	/// Mean world position of the cells enabled for the current piece; the drag gesture aims 3
	/// units below it.
	/// </summary>
	private Vector3 _averageEnabledGridBlockPosition;
	public TutorialEngine(Game game, MessageBus messageBus, UIMaskComponent mask, InGameMenu inGameMenu)
    {
		_mask = mask;

		_board = game.board;
		_messageBus = messageBus;

		// Both flags are read from the DB service each time, so they reflect any earlier completed
		// run.
		if (!isExplosionTutorialFinished)
		{
			_messageBus.Subscribe(MessageBus.Topic.PIECE_PLACE, this);
		}

		if (!isInitialTutorialFinished)
		{
			_mask.Initialize();

			GameObject fingerGO = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Finger"));
			_finger = fingerGO.GetComponent<Finger>();
            _finger.rootCanvas = inGameMenu.transform.parent.gameObject;

			_messageBus.Subscribe(MessageBus.Topic.PIECE_SPAWN, this);
			_messageBus.Subscribe(MessageBus.Topic.PIECE_ROTATE, this);

			pieceGenerator = UnityEngine.Object.Instantiate(Resources.Load<TutorialPieceGenerator>("TutorialPieceGenerator"));
			pieceGenerator.messageBus = messageBus;

			// Routes the tray's piece generation to the tutorial generator.
			_board.pieceTray.pieceGenerator = pieceGenerator;
		}
    }

	~TutorialEngine()
	{
		_messageBus.Unsubscribe(MessageBus.Topic.PIECE_PLACE, this);
	}

    public bool isInitialTutorialFinished
    {
        get
        {
            return ServiceLocator.GetDB().GetBool(INITIAL_TUTORIAL_FINISHED_KEY);
        }
        // Ignores the assigned value and always stores true, so these flags can be set but never
        // cleared here.
        private set
        {
            ServiceLocator.GetDB().SetBool(INITIAL_TUTORIAL_FINISHED_KEY, true, true);
        }
    }

    public bool isExplosionTutorialFinished
    {
        get
        {
            return ServiceLocator.GetDB().GetBool(EXPLOSION_TUTORIAL_FINISHED_KEY);
        }
        private set
        {
            ServiceLocator.GetDB().SetBool(EXPLOSION_TUTORIAL_FINISHED_KEY, true, true);
        }
    }

	/// <summary>
	/// Converts board rects and piece points into screen rects measured from the screen center,
	/// then fades the mask out, renders the new holes and fades back in through OnMaskReady. It
	/// returns early when both inputs are null.
	/// </summary>
	private void SetHighlights(Vector3[] piecePositions, Rect[] boardRects)
	{
		if (piecePositions == null && boardRects == null)
		{
			return;
		}
		
		float centerWidth = Screen.width * 0.5f;
		float centerHeight = Screen.height * 0.5f;

		// Sizes scale with screen height against 740 pixels; on a 1480-pixel-high screen, a
		// 100-unit rect becomes 200.
		float resolution = (Screen.height / 740f);

		var rects = new System.Collections.Generic.List<Rect>();

		if (boardRects != null)
		{
			for (int i = 0; i < boardRects.Length; i++)
			{
				Rect boardRect = boardRects[i];
				// Only the rect's corner is projected to screen space; its size is scaled by
				// resolution. On a 1080 by 1920 screen, a point projecting to (540, 960) becomes
				// (0, 0).
				Vector3 rectPos = Camera.main.WorldToScreenPoint(new Vector3(boardRect.x, boardRect.y));
			
				rects.Add(new Rect(
					rectPos.x - centerWidth,
					rectPos.y - centerHeight,
					boardRect.width * resolution,
					boardRect.height * resolution));
			}
		}

		if (piecePositions != null)
		{
			for (int i = 0; i < piecePositions.Length; i++)
			{
				Vector3 pos = Camera.main.WorldToScreenPoint(piecePositions[i]);
			
				rects.Add(new Rect(
					pos.x - centerWidth,
					pos.y - centerHeight,
					100 * resolution,
					100 * resolution));
			}
		}

		// The mask is rebuilt only after the fade-out completes, and OnMaskReady fades it back in
		// once rendering is done.
		_mask.AnimateOut(() =>
		{
			_mask.MaskRects(rects.ToArray(), OnMaskReady);
		});
	}

	private void OnMaskReady()
	{
		Debug.Log("<color=yellow>Mask is ready.</color>");
		_mask.AnimateIn();
	}

	public void OnEvent(MessageBus.Event anEvent)
	{
		switch(anEvent.topic)
		{
			case MessageBus.Topic.PIECE_SPAWN:
				IPiece spawned = (IPiece)anEvent.data["piece"];
				OnPieceSpawn(spawned);
			break;

			case MessageBus.Topic.PIECE_PLACE:
				IPiece placed = (IPiece)anEvent.origin;
				OnPiecePlace(placed);
			break;

			case MessageBus.Topic.PIECE_ROTATE:
				IPiece piece = (IPiece)anEvent.origin;
				OnPieceRotate(piece);
			break;

			default:
			break;
		}
	}

	private void OnPieceSpawn(IPiece piece)
	{
		if (isInitialTutorialFinished)
		{
			return;
		}

        // Re-enables every cell first, so cells disabled for the previous piece do not stay
        // disabled.
        EnableAllBlocks();

		_averageEnabledGridBlockPosition = Vector3.zero;

		var enabledGridBlockPositions = new System.Collections.Generic.List<IntVector2>();
		var rects = new System.Collections.Generic.List<Rect>();
        foreach (IBlock block in piece.blocks)
		{
			var fixedGridPosition = block.transform.GetComponent<FixedGridPosition>();
			foreach (IntVector2 pos in fixedGridPosition.positions)
			{
				// The grid is indexed row first, as [y][x].
				var gridBlock = _board.grid.GetGridBlocks()[pos.y][pos.x];
				// Positions shared by several blocks count once, keeping repeats out of both the
				// highlight list and the average.
				if (!enabledGridBlockPositions.Contains(pos))
				{
					rects.Add(new Rect(gridBlock.transform.position, new Vector2(100f, 100f)));
					enabledGridBlockPositions.Add(pos);
					_averageEnabledGridBlockPosition += gridBlock.transform.position;
				}
			}
		}
		// With no positions, the count is zero and the division gives non-finite components.
		_averageEnabledGridBlockPosition /= enabledGridBlockPositions.Count;

		// The tray gets a larger 150 by 150 highlight.
		rects.Add(new Rect(_board.pieceTray.transform.position, new Vector2(150f, 150f)));
		SetHighlights(null, rects.ToArray());

        // Every cell outside the enabled set is marked disabled.
        GridSystem.GridBlock[] disabledGridBlocks = ArrayUtilities.FlattenArray(_board.grid.GetGridBlocks())
			.Where(gb => !enabledGridBlockPositions.Contains(gb.gridPosition)).ToArray();

        SetGridBlocksDisability(disabledGridBlocks, true);

        Piece spawnedPiece = (Piece)piece;
		// These handlers are added to each spawned piece; the finger hides while the player drags
		// and shows again on release.
		spawnedPiece.OnDragStart += (sender, e) => 
		{
			_finger.Hide();
		};
		spawnedPiece.OnDragEnd += (sender, e) =>
		{
			_finger.Show();
		};

        _finger.transform.position = piece.transform.position + new Vector3(0, -1f);
		// A piece that can rotate first gets a tap gesture; OnPieceRotate then turns dragging on
		// and switches to the drag gesture.
		if (piece.isRotationEnabled)
		{
			_finger.PlayTap();
		}
		else
		{
			_finger.PlayDrag(_averageEnabledGridBlockPosition + new Vector3(0f, -3f));
		}
	}

	private void OnPieceRotate(IPiece piece)
	{
		// Only the first rotation of a piece that cannot yet be dragged changes anything; later
		// rotations do nothing here.
		if (!piece.isDragEnabled)
		{
			piece.isDragEnabled = true;
			_finger.PlayDrag(_averageEnabledGridBlockPosition + new Vector3(0f, -3f));
		}
	}

    private void OnPiecePlace(IPiece piece)
    {
		if (!isInitialTutorialFinished)
		{
			// The tutorial ends on the first placement after the generator has no steps left; the
			// mask then fades out and is cleared.
			if (!pieceGenerator.hasRemainingSteps)
			{
                CompleteInitialTutorial();

                _mask.AnimateOut(() =>
                {
                    _mask.Clear();
                });
			}
		}
    }

    private void CompleteInitialTutorial()
    {
        EnableAllBlocks();

        var message = new MessageBus.Event(MessageBus.Topic.TUTORIAL_END, this);
        _messageBus.Publish(message);

        isInitialTutorialFinished = true;

        // After this, only PIECE_PLACE stays subscribed, and OnPieceSpawn and OnPiecePlace both
        // check the saved flag, so later events do nothing.
        _messageBus.Unsubscribe(MessageBus.Topic.PIECE_SPAWN, this);
        _messageBus.Unsubscribe(MessageBus.Topic.PIECE_ROTATE, this);

        if (_finger != null)
        {
            _finger.Hide();
        }

        if (_finger != null && _finger.gameObject != null)
        {
            UnityEngine.Object.Destroy(_finger.gameObject);
        }
    }

    private void EnableAllBlocks()
    {
        SetGridBlocksDisability(ArrayUtilities.FlattenArray(_board.grid.GetGridBlocks()), false);
    }

    private void SetGridBlocksDisability(GridSystem.GridBlock[] blocks, bool isDisabled)
    {
        // Sets the flag on each given cell; an empty array changes nothing.
        foreach(GridSystem.GridBlock gridBlock in blocks) 
        {
            gridBlock.isDisabled = isDisabled;
        }
    }
}
