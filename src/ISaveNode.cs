using Assets.Scripts.Game.Data;

/// <summary>
/// A part of the game that writes its state into the saved game and reads it back.
/// </summary>
public interface ISaveNode
{
    bool SaveState(ref GameData gameData);
    bool LoadState(GameData gameData);
}
