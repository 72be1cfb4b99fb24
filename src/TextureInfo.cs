/*
 * Token and texture format enums, plus a receiver interface for TPFameInfo frames.
 */
using UnityEngine;

public enum TokenType {
    Comma,
    Quote,
    Value
}

public enum TextureType {
    UNKNOWN,
    PNG,
    JPG
}

public interface TPFrameHolder
{
    void addFrame(TPFameInfo frame);
}
