namespace ZENDENIA.Operation
{

    /// <summary>
    /// place/delete の際の処理方法
    /// </summary>
    public enum OperationName
    {
        Place,

        Delete,

        DeleteAll,

        PlaceAll,

        /// <summary>
        /// [ ! ] 無効な操作を行ったとき
        /// </summary>
        Error,

        /// <summary>
        /// Move was added after Error, so it is not ordered alongside the other working operations.
        /// </summary>
        Move
    }
}
