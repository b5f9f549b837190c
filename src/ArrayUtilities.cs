using System.Collections.Generic;

/// <summary>
/// Helpers for jagged arrays.
/// </summary>
public static class ArrayUtilities
{
    /// <summary>
    /// The elements row by row: all of array[0], then all of array[1], and so on.
    /// </summary>
    public static T[] FlattenArray<T>(this T[][] array)
    {
        var flat = new List<T>();
        foreach (T[] row in array)
        {
            flat.AddRange(row);
        }
        return flat.ToArray();
    }
}
