namespace ZENDENIA.Block.Laser
{
    /// <summary>
    /// The declaration order fixes each direction's integer value.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// 左向き
        /// </summary>
        Left,

        /// <summary>
        /// 右向き
        /// </summary>
        Right,

        /// <summary>
        /// 上向き
        /// </summary>
        Up,

        /// <summary>
        /// 下向き
        /// </summary>
        Down
    }
}
