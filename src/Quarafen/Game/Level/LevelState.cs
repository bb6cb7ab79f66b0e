namespace Quarafen.Game.Level
{
    /// <summary>
    /// Members number 0 to 7 in declaration order; reordering changes their integer values.
    /// </summary>
    public enum LevelState
    {
        PLAY,
        PAUSE,
        COMPLETE,
        FAIL,
        GUIDE,
        FAILSTAR,
        SAVEME,
        LOADING
    }
}
