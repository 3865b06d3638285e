using System.Collections.Generic;

namespace ZENDENIA.Operation.Internal {
  /// <summary>
  /// アイテム配置を行う操作
  /// </summary>
  public class PlaceOperation : IOperation {
    public MapCell PlacedBlock;

    /// <summary>
    /// 配置を行うブロックを指定して操作を生成
    /// </summary>
    /// <param name="cell">配置を行うブロック</param>
    public PlaceOperation(MapCell cell) {
      PlacedBlock = cell;
    }

    /// <summary>
    /// 操作の名前取得
    /// </summary>
    /// <returns>操作の名前</returns>
    public OperationName Name() {
      return OperationName.Place;
    }

    /// <summary>
    /// 操作を適用する
    /// </summary>
    /// <param name="map">盤面</param>
    /// <returns>ブロックの増減が起こったセルのリストを返す</returns>
    public List<MapCell> Actuate(int[,] map) {
      var updated = new List<MapCell>();
      // The offset marks the cell as player-placed, distinguishing it from stage cells below
      // DistinctionNumber.
      map[PlacedBlock.pos.x, PlacedBlock.pos.y] = PlacedBlock.id+BlockManager.DistinctionNumber;
      updated.Add(PlacedBlock);
      return updated;
    }

    /// <summary>
    /// 操作を元に戻す
    /// </summary>
    /// <param name="map">盤面</param>
    /// <returns>ブロックの増減が起こったセルのリストを返す</returns>
    public List<MapCell> Remove(int[,] map) {
      var updated = new List<MapCell>();
      // Undo empties the cell but returns the block so its stock can be restored.
      map[PlacedBlock.pos.x, PlacedBlock.pos.y] = 0;
      updated.Add(PlacedBlock);
      return updated;
    }
  }
}
