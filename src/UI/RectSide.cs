namespace UI
{
    /// <summary>
    /// A drag handle of the crop frame: the four corners first (values below 4), then the sides.
    /// </summary>
    public enum RectSide
    {
        LeftTop,
        LeftBottom,
        RightTop,
        RightBottom,
        Left,
        Right,
        Top,
        Bottom
    }
}
