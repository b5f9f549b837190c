/// <summary>
/// Hands out block animations by key.
/// </summary>
public interface IBlockAnimationManager
{
    MergeAnimation GetAnimation(string key);
}
