/*
 * A placeable grid block that moves its letter and shadow renderers from the "Piece" sorting layer
 * to "Block" once its GridElement reports placement. It announces its removal on the message bus
 * before destroying its GameObject, so Init must supply the bus before Destroy is called.
 */
using UnityEngine;
using GridSystem;
using System;

public class Block : MonoBehaviour, IBlock
{
    private MessageBus _messageBus;
    private SpriteRenderer _spriteRenderer;

    [SerializeField]
    private SpriteRenderer _letterRenderer;
    public SpriteRenderer letterRenderer { get { return _letterRenderer; } }

    public GameObject DotContainer;

    public SpriteRenderer shadowRenderer;

    public void Init(MessageBus messageBus)
    {
        _messageBus = messageBus;
    }

    void Awake()
    {
        GetComponent<GridElement>().OnElementPlaced += HandleOnElementPlaced;

        // Sorting-layer changes go to the letter renderer, not to the SpriteRenderer on this
        // GameObject, which the color property uses.
        _spriteRenderer = _letterRenderer;

        SetSortingLayer("Piece");

        HideShadow();
    }

    void HandleOnElementPlaced(object sender, EventArgs e)
    {
        SetSortingLayer("Block");
    }

    void SetSortingLayer(string name)
    {
        if (_spriteRenderer != null)
        {
            _spriteRenderer.sortingLayerName = name;
        }
        if (shadowRenderer != null)
        {
            shadowRenderer.sortingLayerName = name;
        }
    }

    public Color color
    {
        get
        {
            return GetComponent<SpriteRenderer>().color;
        }
        set
        {
            GetComponent<SpriteRenderer>().color = value;
        }
    }

    public BlockType type
    {
        get;
        private set;
    }

    public int score
    {
        get;
        private set;
    }

    public void Hit()
    {
    }

    /// <summary>
    /// Publishes BLOCK_DESTROY with this block as origin and no data while the object still exists,
    /// then hands the GameObject to Unity's deferred destruction.
    /// </summary>
    public void Destroy()
    {
        var destroyEvent = new MessageBus.Event(MessageBus.Topic.BLOCK_DESTROY, this, null);

        _messageBus.Publish(destroyEvent);

        Destroy(gameObject);
    }

    public void HideDots()
    {
    }

    public void ShowShadow()
    {
        if (shadowRenderer != null)
        {
            shadowRenderer.enabled = true;
        }
    }
    public void HideShadow()
    {
        if (shadowRenderer != null)
        {
            shadowRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Rotation is in degrees about the local z axis; with no DotContainer nothing happens.
    /// </summary>
    public void RotateDots(int rotation)
    {
        if (DotContainer == null)
            return;

        DotContainer.transform.localEulerAngles = new Vector3(0, 0, rotation);
    }

    public void SetPositionInParent(IntVector2 gridPosition)
    {
    }

    /// <summary>
    /// Type and score can only be changed here; both start at their defaults.
    /// </summary>
    public void SetType(BlockType type, int score)
    {
        this.type = type;
        this.score = score;
    }

    Transform IBlock.transform { get { return transform; } }
}
