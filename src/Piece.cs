/*
 * A row of blocks that the player taps to rotate or drags to drop. Selectable drag events move the
 * piece and, once the pointer is far enough from where it started, begin a real drag that lifts
 * the piece and shows block shadows. The deselect event then rotates the piece on a tap, or
 * publishes PIECE_DROP on the MessageBus set by Init after a real drag. CancelDrop tweens the
 * piece back to its Start position and suppresses that tap/drop handling until the tween ends.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Framework.Services;
using InputSystem;
using UnityEngine;

public class Piece : MonoBehaviour, IPiece
{
    public float blockSpacing;

    /**
     *  IPiece
     **/

    private ISelectable _selectable;
    public event System.EventHandler OnDragStart;
    public event System.EventHandler OnDragEnd;

    private List<IBlock> _blocks = new List<IBlock>();

    private MessageBus _messageBus;

    private bool _isCancelled;
    private int _rotationCount;

    private DragEventArgs _initialDragEventArgs;
    private DragEventArgs _previousDragEventArgs;
    private Vector3 _initialPosition;

    private bool _didStartDrag;

    /// <summary>
    /// Drag-lift state: the lift runs for 0.2 s from _dragStartTime and raises the piece by
    /// _floatDistance in total. _previousLerpValue holds how much of that lift has been applied so
    /// far.
    /// </summary>
    private float _dragStartTime;
    private float _previousLerpValue;
    private float _floatDistance;

    void Awake()
    {
        _selectable = GetComponent<Selectable>();
        _selectable.OnSelect += HandleOnSelect;
        _selectable.OnDeselect += HandleOnDeselect;
        _selectable.OnDrag += HandleOnDrag;

        isRotationEnabled = true;
        isDragEnabled = true;
    }

    void Start()
    {
        _initialPosition = transform.position;
    }

    void OnDestroy()
    {
        _selectable.OnSelect -= HandleOnSelect;
        _selectable.OnDeselect -= HandleOnDeselect;
        _selectable.OnDrag -= HandleOnDrag;
    }

    public void Init(MessageBus messageBus)
    {
        _messageBus = messageBus;
    }

    public IList<IBlock> blocks
    {
        get
        {
            // Returns a copy, so callers can't change the piece's own list, and loops over it stay
            // valid if blocks are added meanwhile.
            return new List<IBlock>(_blocks);
        }
    }

    public PieceType type
    {
        get
        {
            return _blocks.Count > 1 ? PieceType.DUAL : PieceType.SINGLE;
        }
    }

    public int rotation
    {
        get
        {
            return (int)transform.eulerAngles.z;
        }
    }

    public bool isRotationEnabled { get; set; }
    public bool isDragEnabled { get; set; }

    /**
     *  Rotate logic
     **/

    public void Rotate()
    {
        if (_blocks.Count > 1 && isRotationEnabled)
        {
            // Pre-increments and wraps, so 3 becomes 0 and four rotations bring the piece back to
            // its start.
            _rotationCount = ++_rotationCount > 3 ? 0 : _rotationCount;

            Vector3 rotation = transform.eulerAngles;
            rotation.z = -90.0f * _rotationCount;
            transform.eulerAngles = rotation;

            _blocks.ForEach(b =>
            {
                // Each block's dots turn by -90 per quarter turn, and the block's own world z is
                // set to +90 per quarter turn.
                b.RotateDots(-90 * _rotationCount);
                Vector3 blockRotation = b.transform.eulerAngles;
                blockRotation.z = 90f * _rotationCount;
                b.transform.eulerAngles = blockRotation;
            });

            var anEvent = new MessageBus.Event(MessageBus.Topic.PIECE_ROTATE, this, null);
            _messageBus.Publish(anEvent);

            ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.ROTATE);
        }
    }

    /**
    *  Add logic
    **/

    public void AddBlock(IBlock block)
    {
        // The first block sits at the piece origin; later ones extend the row to the right while
        // the existing blocks shift left.
        if (_blocks.Count == 0)
        {
            AddFirstBlock(block);
        }
        else
        {
            AddAdditionalBlock(block);
        }

        _blocks.Add(block);
        block.transform.localScale = Vector3.zero;
        LeanTween.scale(block.transform.gameObject, Vector3.one, 0.2f)
            .setEase(LeanTweenType.easeInCubic);
    }

    public void CancelDrop()
    {
        // While this is set, HandleOnDeselect skips both the tap-rotate and the PIECE_DROP
        // publish; the tween's completion clears it after 0.2 s.
        _isCancelled = true;
        LeanTween.move(gameObject, _initialPosition, 0.2f)
                 .setEase(LeanTweenType.easeOutSine)
                 .setOnComplete(() =>
                 {
                     _isCancelled = false;
                 });
    }

    /**
    *  Destroy logic
    **/

    public void Destroy()
    {
        Destroy(gameObject);
    }

    /**
     *  Event handles
     **/

    private void HandleOnDrag(object sender, DragEventArgs e)
    {
        // The first drag event of a gesture sets both the origin for the drag threshold and the
        // baseline for movement, so that event moves the piece by zero.
        if (_initialDragEventArgs == null)
        {
            _initialDragEventArgs = e;
            _previousDragEventArgs = e;
        }

        if (isDragEnabled)
        {
            // Move the piece
            Vector2 diff = e.worldPosition - _previousDragEventArgs.worldPosition;
            transform.position += new Vector3(diff.x, diff.y, 0);

            // During the 0.2 s after the drag starts, each event raises the piece by the change in
            // Lerp(0, _floatDistance, t/0.2) since the last event. For example, with
            // _floatDistance 4.5, an event at 0.1 s brings the total rise to 2.25.
            float timeSinceStarted = Time.time - _dragStartTime;
            float percentageComplete = timeSinceStarted / 0.2f;

            if (_didStartDrag && percentageComplete < 1)
            {
                float currentLerpValue = Mathf.Lerp(0, _floatDistance, percentageComplete);
                float lerpDiff = currentLerpValue - _previousLerpValue;
                transform.position += new Vector3(0, lerpDiff, 0);
                _previousLerpValue = currentLerpValue;
            }
        }

        // Check if we want to start a drag
        float dist = Mathf.Abs(Vector3.SqrMagnitude(_initialDragEventArgs.worldPosition - e.worldPosition));
        // SqrMagnitude is a squared distance, so the 0.2 threshold means about 0.45 world units
        // from the first drag point.
        if (!_didStartDrag && dist > 0.2f)
        {
            _didStartDrag = true;
            _dragStartTime = Time.time;

            // record height of the drag to pop back to when releasing
            Vector2 eventPos = e.worldPosition;
            IBlock block = GetLowestBlock();
            // The lift brings the lowest block to 4 units above the pointer. For example, a
            // pointer at y 2 and a lowest block at y 1.5 give 4.5.
            _floatDistance = eventPos.y - block.transform.position.y + 4;

            if (OnDragStart != null)
            {
                OnDragStart(this, System.EventArgs.Empty);
            }

            foreach (IBlock b in blocks)
            {
                b.ShowShadow();
            }
        }

        _previousDragEventArgs = e;
    }

    private void HandleOnDeselect(object sender, System.EventArgs e)
    {
        if (!_isCancelled)
        {
            // A deselect without a started drag counts as a tap, so the piece snaps back and
            // rotates.
            if (!_didStartDrag)
            {
                transform.position = _initialPosition;
                Rotate();
            }
            else
            {
                var anEvent = new MessageBus.Event(MessageBus.Topic.PIECE_DROP, this, null);
                _messageBus.Publish(anEvent);
            }
        }

        if (OnDragEnd != null)
        {
            OnDragEnd(this, System.EventArgs.Empty);
        }

        foreach (IBlock b in blocks)
        {
            b.HideShadow();
        }

        // reset drag data
        _didStartDrag = false;
        _initialDragEventArgs = null;
        _previousLerpValue = 0.0f;
    }

    private void HandleOnSelect(object sender, System.EventArgs e)
    {
    }


    /**
    *  Locals
    **/

    private void AddFirstBlock(IBlock block)
    {
        block.transform.SetParent(transform);
        block.transform.localPosition = Vector3.zero;
    }

    private void AddAdditionalBlock(IBlock block)
    {
        foreach (IBlock b in _blocks)
        {
            // Example with spacing s: one block at 0 moves to -s, and the new block goes to -s +
            // 2s = s, which keeps the row centred on the origin.
            b.transform.localPosition += new Vector3(-blockSpacing, 0, 0);
        }

        var lastChild = _blocks.Last();
        block.transform.SetParent(transform);
        block.transform.localPosition = new Vector3(lastChild.transform.localPosition.x + blockSpacing * 2, 0, 0);
    }

    IBlock GetLowestBlock()
    {
        var allBlocks = new List<IBlock>(_blocks);
        // Sorts a copy by world y, ascending. It needs at least one block, because First throws on
        // an empty list.
        allBlocks.Sort((b1, b2) => b1.transform.position.y.CompareTo(b2.transform.position.y));
        return allBlocks.First();
    }

    Transform IPiece.transform
    {
        get
        {
            return transform;
        }
    }
}
