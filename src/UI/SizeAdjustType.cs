namespace UI
{
    /// <summary>
    /// How ViewResizer fits the crop frame and the media to each other.
    /// </summary>
    public enum SizeAdjustType
    {
        AdjustFrameToMedia,
        AdjustMediaToFrame
    }
}
