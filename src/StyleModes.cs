namespace ContainerCustomizer
{
    /// <summary>
    /// Which atlas block an icon is cut from; the values are the block order IconAtlas.Get picks
    /// and the byte StyleCodec stores.
    /// </summary>
    internal enum IconMode : byte
    {
        Pictogram = 0,
        EmojiOriginal = 1,
        EmojiMonochrome = 2
    }

    /// <summary>
    /// The plate behind a label; StyleCodec accepts the stored values 0..2 only.
    /// </summary>
    internal enum BackgroundMode : byte
    {
        Transparent = 0,
        White = 1,
        Black = 2
    }
}
