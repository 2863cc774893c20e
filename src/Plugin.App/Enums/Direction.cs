namespace Plugin.App.Enums
{
    /// <summary>
    /// Направление экрана
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Underlying values follow declaration order: X is 0, Y is 1.
        /// </summary>
        X,
        Y,
    }
}
