using GridSystem;

/// <summary>
/// Moves between a block and the grid element on the same GameObject.
/// </summary>
public static class BlockExtensions
{
    public static GridElement GetGridElement(this IBlock block)
    {
        return block.transform.GetComponent<GridElement>();
    }

    public static IBlock GetBlock(this GridElement element)
    {
        return element.GetComponent<IBlock>();
    }
}
