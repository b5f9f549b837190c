/*
 * An action that clears the up to eight cells around its own grid block, then the block itself,
 * with an explosion animation. Execute publishes EIGHT_EXPLODE listing the affected blocks and
 * destroys them. It then spawns the "Explode" animation at the centre block, waits for its
 * Animator to return to Idle, removes the animation and invokes callback.
 */
using UnityEngine;

using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

using GridSystem;

using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.SceneAttach;


public class ExplosionAction : MonoBehaviour, IAction
{
    #region Private Properties

    private GridBlock _gridBlock
    {
        get { return GetComponent<GridElement>().gridBlock; }
    }

    private Grid _grid
    {
        get { return _gridBlock.grid; }
    }

    #endregion

    #region Public Methods

    public System.Action callback { get; set; }
    public object returnValue { get; private set; }
    public int priority { get { return -100; } }

    public IEnumerator Execute()
    {

        // Only neighbour cells that hold an element are kept; the query is lazy, so the ToArray
        // below captures the blocks before any are removed.
        var effectedGridBlocks = GetEffectedGridBlocks(_gridBlock).Where(gb => gb.HasElement());
        var effectedBlocks = effectedGridBlocks.Select(gb => gb.element.GetBlock());

        var explodeEvent = new MessageBus.Event(
            MessageBus.Topic.EIGHT_EXPLODE,
            _gridBlock.element.GetBlock(),
            new Dictionary<string, object>{
                { "explodedBlocks", effectedBlocks.ToArray() }
            });

        var messageBus = MergedServiceProvider.GetService<MessageBus>();
        messageBus.Publish(explodeEvent);

        ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.EXPLOSION);

        foreach (var gridBlock in effectedGridBlocks)
        {
            var block = gridBlock.element.GetBlock();
            gridBlock.RemoveElement();
            block.Destroy();
        }

        var animationManager = MergedServiceProvider.GetService<IBlockAnimationManager>();
        // GetAnimation returns null when no "Explode" entry exists, so that entry is required
        // here.
        var explosionAnimation = animationManager.GetAnimation("Explode");
        // The position is read before the centre block is destroyed and removed on the following
        // lines.
        explosionAnimation.transform.position = _gridBlock.element.GetBlock().transform.position;
        explosionAnimation.Play();
        explosionAnimation.SetVisible(false);

        _gridBlock.element.GetBlock().Destroy();
        _gridBlock.RemoveElement();

        // The animation's sprites stay hidden for the frame in which it was triggered and become
        // visible on the next.
        yield return null;

        explosionAnimation.SetVisible(true);
        yield return SceneAttachment.AttachCoroutine(WaitForAnimation(explosionAnimation.GetComponent<Animator>()));
        Destroy(explosionAnimation.gameObject);

        if (callback != null)
            callback();

    }

    #endregion

    #region Private Methods

    private IList<GridBlock> GetEffectedGridBlocks(GridBlock startingGridBlock)
    {
        return GetNeighborsOfGridBlock(startingGridBlock.gridPosition.x, startingGridBlock.gridPosition.y);
    }

    /// <summary>
    /// Scans the 3×3 square around (x, y), skipping the centre and off-grid cells; a corner cell
    /// yields 3 neighbours, an interior cell 8. Rows are indexed by y first.
    /// </summary>
    private IList<GridBlock> GetNeighborsOfGridBlock(int x, int y)
    {
        IList<GridBlock> neighbors = new List<GridBlock>();

        for (var xOffset = -1; xOffset <= 1; xOffset++)
        {
            for (var yOffset = -1; yOffset <= 1; yOffset++)
            {
                if (xOffset == 0 && yOffset == 0)
                    continue;

                if (_grid.IsOnGrid(x + xOffset, y + yOffset))
                {
                    var gridBlock = _grid.GetGridBlocks()[y + yOffset][x + xOffset];
                    neighbors.Add(gridBlock);
                }
            }
        }

        return neighbors;
    }

    private IEnumerator WaitForAnimation(Animator animator)
    {
        // Ends once the Animator reaches its layer-0 "Idle" state or has been destroyed.
        while (animator != null && !IsAnimatorInIdle(animator))
        {
            yield return null;
        }
    }

    private bool IsAnimatorInIdle(Animator animator)
    {
        return animator.GetCurrentAnimatorStateInfo(0).IsName("Idle");
    }

    #endregion

}
