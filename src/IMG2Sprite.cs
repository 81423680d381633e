using System.IO;
using UnityEngine;

/// <summary>
/// Loads a PNG file from disk as a sprite.
/// </summary>
public static class IMG2Sprite
{
    /// <summary>
    /// Returns null when the file is missing or is not an image.
    /// </summary>
    public static Sprite LoadNewSprite(string filePath, float pixelsPerUnit, SpriteMeshType spriteType)
    {
        if (!File.Exists(filePath))
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(File.ReadAllBytes(filePath)))
        {
            return null;
        }
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0), pixelsPerUnit, 0, spriteType);
    }
}
