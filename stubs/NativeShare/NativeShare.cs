// Stands in for the NativeShare plug-in: instead of opening the phone's share sheet it prints what
// would go to it on stdout.
using System;
using UnityEngine;

/// <summary>
/// Hands an image to the phone's share sheet.
/// </summary>
public static class NativeShare
{
    public static void ShareImage(Texture2D image)
    {
        Console.WriteLine("[phone] share sheet: image " + image.width + "x" + image.height);
    }
}
