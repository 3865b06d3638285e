/*
 * Clears the whole board as one undoable step built from per-cell deletes. The constructor records
 * every placed block in the map at that moment as a DeleteOperation, so Actuate and Remove replay
 * exactly that set even if the map changes later. Both return the combined list of changed cells.
 */
using System.Collections.Generic;

namespace ZENDENIA.Operation.Internal {
  /// <summary>
  /// 盤面全体削除を行う操作
  /// </summary>
  public class DeleteAllOperation : IOperation {
    private List<DeleteOperation> deletedBlockList = new List<DeleteOperation>();

    /// <summary>
    /// 削除を行う既存の盤面を指定して操作を生成
    /// </summary>
    /// <param name="map">削除を行う既存の盤面</param>
    public DeleteAllOperation(int[,] map) {
      for (int x = 0; x < map.GetLength(0); x++) {
        for (int y = 0; y < map.GetLength(1); y++) {
          // Cells at or below DistinctionNumber are skipped; the stored id is value %
          // DistinctionNumber, matching what PlaceOperation writes.
          if (map[x, y] <= BlockManager.DistinctionNumber) continue;
          var cell = new MapCell(new Point(x, y), map[x, y] % BlockManager.DistinctionNumber);
          deletedBlockList.Add(new DeleteOperation(cell));
        }
      }
    }

    /// <summary>
    /// 現在の操作の名前を取得
    /// </summary>
    /// <returns>操作の名前</returns>
    public OperationName Name() {
      return OperationName.DeleteAll;
    }

    /// <summary>
    /// 操作を適用する
    /// </summary>
    /// <param name="map">盤面</param>
    /// <returns>ブロックの増減が起こったセルのリストを返す</returns>
    public List<MapCell> Actuate(int[,] map) {
      var updatedCells = new List<MapCell>();
      // Cells come back in the column-then-row scan order of the constructor.
      foreach (var deleteOperation in deletedBlockList) {
        updatedCells.AddRange(deleteOperation.Actuate(map));
      }
      return updatedCells;
    }

    /// <summary>
    /// 操作を元に戻す
    /// </summary>
    /// <param name="map">盤面</param>
    /// <returns>ブロックの増減が起こったセルのリストを返す</returns>
    public List<MapCell> Remove(int[,] map) {
      var updatedCells = new List<MapCell>();
      foreach (var deleteOperation in deletedBlockList) {
        updatedCells.AddRange(deleteOperation.Remove(map));
      }
      return updatedCells;
    }
  }
}
