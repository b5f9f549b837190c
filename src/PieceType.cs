/// <summary>
/// How many blocks a piece holds: one or two.
/// </summary>
public enum PieceType
{
    SINGLE,
    DUAL
}
