using System.Collections.Generic;

namespace ZENDENIA.Operation.Internal
{
    /// <summary>
    /// place/delete 時の実際の処理方法
    /// </summary>
    public interface IOperation
    {
        /// <summary>
        /// このオペレーションの名前
        /// </summary>
        /// <returns></returns>
        OperationName Name();


        /// <summary>
        /// map.placedBlock に加工処理を行う
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        List<MapCell> Actuate(int[,] map);

        /// <summary>
        /// map.placedBlock から指定されたブロックを削除する
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        List<MapCell> Remove(int[,] map);
    }
}
