using System.Collections.Generic;

namespace ZENDENIA.Operation.Internal {
  /// <summary>
  /// ブロック削除を行う操作
  /// </summary>
  public class DeleteOperation : IOperation {
    private MapCell placedBlock;

    /// <summary>
    /// 削除を行うブロックを指定して操作を生成
    /// </summary>
    /// <param name="placedBlock">削除を行うブロック</param>
    public DeleteOperation(MapCell placedBlock) {
      this.placedBlock = placedBlock;
    }

    /// <summary>
    /// 現在の操作の名前を取得
    /// </summary>
    /// <returns>操作の名前</returns>
    public OperationName Name() {
      return OperationName.Delete;
    }
    
    /// <summary>
    /// 操作を適用する
    /// </summary>
    /// <param name="map">盤面</param>
    /// <returns>ブロックの増減が起こったセルのリストを返す</returns>
    public List<MapCell> Actuate(int[,] map) {
      // Empties the cell. The returned cell carries the bare id so listeners can restore the
      // stock.
      map[placedBlock.pos.x, placedBlock.pos.y] = 0;
      var updated = new List<MapCell>();
      updated.Add(placedBlock);
      return updated;
    }

    /// <summary>
    /// 操作を元に戻す
    /// </summary>
    /// <param name="map">盤面</param>
    /// <returns>ブロックの増減が起こったセルのリストを返す</returns>
    public List<MapCell> Remove(int[,] map) {
      // Re-adds the offset so the cell again reads as a placed block.
      map[placedBlock.pos.x, placedBlock.pos.y] = placedBlock.id+BlockManager.DistinctionNumber;
      var updated = new List<MapCell>();
      updated.Add(placedBlock);
      return updated;
    }
  }
}
