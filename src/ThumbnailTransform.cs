namespace BravoRa
{
    /// <summary>
    /// One turn or flip of a design. The order indexes the columns of TransformHelper's table.
    /// </summary>
    enum ThumbnailTransform
    {
        FlipVertically,
        FlipHorizontally,
        RotateCW,
        RotateCCW
    }
}
