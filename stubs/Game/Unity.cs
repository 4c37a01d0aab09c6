/*
 * Stand-in for Unity, the engine: a plain one that lets the plug-in's code run. It draws nothing;
 * LoadImage reads only a PNG's signature and the size in its IHDR chunk.
 */
using System;
using System.Buffers.Binary;
using System.Linq;

namespace UnityEngine;

public abstract class MonoBehaviour
{
}

public sealed class Texture2D(int width, int height)
{
    public int width = width;
    public int height = height;
}

public static class ImageConversion
{
    private static readonly byte[] PngSignature = [0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A];

    /// <summary>True, and the texture takes the image's size, when the bytes are a PNG.</summary>
    public static bool LoadImage(Texture2D texture, byte[] data)
    {
        if (data.Length < 24 || !data.Take(8).SequenceEqual(PngSignature) || !data.Skip(12).Take(4).SequenceEqual("IHDR"u8.ToArray()))
        {
            return false;
        }

        texture.width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
        texture.height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
        return true;
    }
}

public sealed class Sprite
{
    private Sprite(Texture2D texture) => this.texture = texture;

    public Texture2D texture { get; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new(texture);
}

public readonly record struct Rect(float x, float y, float width, float height);

public readonly record struct Vector2(float x, float y);
