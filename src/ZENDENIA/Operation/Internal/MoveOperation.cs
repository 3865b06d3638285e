/*
 * Moves one block between two cells as an undoable step. Actuate empties the start cell and writes
 * the block at the end; Remove writes it back at the start, empties the end, and lists the end
 * cell first. In both directions the value written is afterBlockData.id plus DistinctionNumber.
 */
using System.Collections.Generic;

namespace ZENDENIA.Operation.Internal {
  public class MoveOperation : IOperation {
    private MapCell beforeBlockData;
    private MapCell afterBlockData;

    public MoveOperation(MapCell beforeBlockData, MapCell afterBlockData) {
      this.beforeBlockData = beforeBlockData;
      this.afterBlockData = afterBlockData;
    }

    public List<MapCell> Actuate(int[,] map) {
      var updated = new List<MapCell>();
      map[beforeBlockData.pos.x, beforeBlockData.pos.y] = 0;
      map[afterBlockData.pos.x, afterBlockData.pos.y] = afterBlockData.id+BlockManager.DistinctionNumber;
      updated.Add(beforeBlockData);
      updated.Add(afterBlockData);
      return updated;
    }
    public List<MapCell> Remove(int[,] map) {
      var updated = new List<MapCell>();
      map[beforeBlockData.pos.x, beforeBlockData.pos.y] = afterBlockData.id+BlockManager.DistinctionNumber;
      map[afterBlockData.pos.x, afterBlockData.pos.y] = 0;
      updated.Add(afterBlockData);
      updated.Add(beforeBlockData);
      return updated;
    }

    public OperationName Name() {
      return OperationName.Move;
    }
  }
}
