/// <summary>
/// The letter a block shows.
/// </summary>
public enum BlockType
{
    A, B, C, D, E, F, G, H, I, J, K, L, M,
    N, O, P, Q, R, S, T, U, V, W, X, Y, Z
}
