namespace Velvetec.CustomControls
{
    /// <summary>
    /// Keyboard action key of a CustomEntry; the Android renderer maps it to an IME action.
    /// </summary>
    public enum ReturnType
    {
        Go,
        Next,
        Send,
        Search,
        Done
    }
}
