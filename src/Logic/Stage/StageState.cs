namespace AvatarPanic.Logic.Stage
{
    /// <summary>
    /// An enumeration of a stage's state.
    /// </summary>
    public enum StageState
    {
        /// <summary>
        /// The order matters, because each name's numeric value follows its position.
        /// </summary>
        Created,
        Playing,
        PlayerDied,
        TimeOut,
        Starting,
        Finished,
        Paused
    }
}
