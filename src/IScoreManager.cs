/// <summary>
/// The running score of the game.
/// </summary>
public interface IScoreManager
{
    int rawScore { get; }
}
