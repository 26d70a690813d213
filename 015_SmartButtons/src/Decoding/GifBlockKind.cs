namespace SmartButtons.Decoding
{
    /// <summary>
    ///     Specifies the kind of block in GIF format.
    /// </summary>
    /// <remarks>
    ///     Source: https://www.w3.org/Graphics/GIF/spec-gif89a.txt
    /// </remarks>
    internal enum GifBlockKind
    {
        /// <summary>
        ///     Both image metadata (such as dimensions) and image data.
        /// </summary>
        GraphicRendering = 1,

        /// <summary>
        ///     Marks the beginning of either a Graphic Control Extension, of a Plain Text Extension.
        /// </summary>
        Control = 0,

        /// <summary>
        ///     Marks the beginning of a special-purpose block (either Application Extension or Comment Extension).
        /// </summary>
        SpecialPurpose = 2,

        /// <summary>
        ///     A block was encountered which is neither of interest nor required.
        /// </summary>
        Other = 3,
    }
}
