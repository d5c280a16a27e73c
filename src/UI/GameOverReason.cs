namespace Assets.Scripts.UI
{
    /// <summary>
    /// Why a game ended: the last crate was lost, or the player's shields ran out.
    /// </summary>
    public enum GameOverReason
    {
        NoMoreCrates,
        NoMoreShields,
    }
}
