namespace IViewController
{
    /// <summary>
    /// Touchpad zone under the finger: the side margins turn the player.
    /// </summary>
    public enum FingerPositions
    {
        left,
        right,
        center
    }
}
