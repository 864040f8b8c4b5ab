namespace UI
{
    /// <summary>
    /// The blocker PopUpManager.ShowLoading puts under its loader: clear, or dimming the view.
    /// </summary>
    public enum InputDisablerType
    {
        Transparent,
        Translucent
    }
}
