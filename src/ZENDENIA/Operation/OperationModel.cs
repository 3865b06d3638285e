/*
 * Keeps an undo stack of board operations applied to a shared map array and reports each applied
 * or undone change through OnMapUpdated. Map must be set before any operation runs, since
 * operations read and write it directly. Execute builds an operation by name, pushes it and
 * applies it. The three-argument form only records and Move only applies, which together let a
 * drag change the board step by step yet leave one undo entry. Undo pops the latest operation,
 * reverts it and reports it under its inverse name.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using ZENDENIA.Operation.Internal;

namespace ZENDENIA.Operation {
  /// <summary>
  /// PPPでの操作を管理します
  /// </summary>
  public class OperationModel {

    /// <summary>
    /// 操作の記録をする領域
    /// </summary>
    private Stack<IOperation> stack;

    /// <summary>
    /// 参照しているブロックのデータ
    /// </summary>
    private int[,] map;

    /// <summary>
    /// 盤面が更新される際に発火するハンドラ
    /// </summary>
    private readonly Subject<OperationResult> onMapUpdated = new Subject<OperationResult>();

    /// <summary>
    /// コンストラクタ PPPでの操作を管理するインスタンスを作成
    /// </summary>
    public OperationModel() {
      stack = new Stack<IOperation>();
    }

    /// <summary>
    /// 操作に関連づける盤面　プロパティ
    /// </summary>
    /// <value>操作に関連づける盤面</value>
    public int[,] Map {
      set {
        // Only the reference is stored, so GameModel's direct writes and these operations act on
        // the same cells.
        map = value;
      }
    }

    /// <summary>
    /// 盤面が更新される際のイベント通知先
    /// </summary>
    public IObservable<OperationResult> OnMapUpdated {
      get {
        return onMapUpdated;
      }
    }

    /// <summary>
    /// 引数から指定された操作を行う
    /// </summary>
    /// <param name="name">操作の名前</param>
    public void Execute(OperationName name) {
      IOperation op = BuildOperation(name);
      if (op == null) {
        // Names other than DeleteAll build nothing and are ignored.
        return;
      }
      Push(op);
    }

    /// <summary>
    /// 引数から指定された操作を行う
    /// </summary>
    /// <param name="name">操作の名前</param>
    /// <param name="value">操作の対象となるMapCell</param>
    public void Execute(OperationName name, MapCell value) {
      IOperation op = BuildOperation(name, value);
      if (op == null) {
        // Move and unknown names return null here and are ignored.
        return;
      }
      Push(op);
    }

    /// <summary>
    /// 引数から指定された操作をスタックに積む
    /// </summary>
    /// <param name="name">操作の名前</param>
    /// <param name="before">操作前のMapCell</param>
    /// <param name="after">操作後のMapCell</param>
    public void Execute(OperationName name, MapCell before, MapCell after) {
      IOperation op = BuildOperation(name, before, after);
      if (op == null) {
        return;
      }
      // Pushed without Actuate and without an update event, because the caller has already applied
      // this change to the map.
      stack.Push(op);
    }

    /// <summary>
    /// 操作を一度前の状態に戻す
    /// </summary>
    public void Undo() {
      // Undo on an empty stack does nothing.
      if (stack.Count == 0) {
        return;
      }
      IOperation op = stack.Pop();
      var value = op.Remove(map);
      // Listeners get the inverse name, so undoing a Place is reported as Delete, while undoing a
      // Move is still reported as Move.
      var result = new OperationResult(GetAntiOperationName(op.Name()), value);
      onMapUpdated.OnNext(result);
    }
    /// <summary>
    /// スタックを空にする
    /// </summary>
    public void StackEmpty() {
      stack.Clear();
    }

    /// <summary>
    /// 直前に置いたブロックの位置を取得
    /// </summary>
    public Point GetLatestPlacingPoint() {
      if (stack.Count == 0) {
        return new Point(-1, -1);
      }

      // Only a Place on top of the stack yields a point; an empty stack or any other operation on
      // top gives (-1, -1).
      var operation = stack.Peek() as PlaceOperation;
      if (operation == null) {
        return new Point(-1, -1);
      }

      return operation.PlacedBlock.pos;
    }

    /// <summary>
    /// 行った操作をスタックに積む
    /// </summary>
    private void Push(IOperation op) {
      // Pushing before applying means a listener reacting to the event already finds the operation
      // on the stack.
      stack.Push(op);
      var value = op.Actuate(map);
      var result = new OperationResult(op.Name(), value);
      onMapUpdated.OnNext(result);
    }

    public void Move(MapCell before, MapCell after) {
      IOperation op = BuildOperation(OperationName.Move, before, after);
      // Applied and reported but never stacked, so it cannot be undone on its own.
      var value = op.Actuate(map);
      var result = new OperationResult(op.Name(), value);
      onMapUpdated.OnNext(result);
    }

    /// <summary>
    /// 盤面全体削除操作を行うインスタンスを作成
    /// </summary>
    private IOperation BuildOperation(OperationName name) {
      switch (name) {
        case OperationName.DeleteAll:
          return new DeleteAllOperation(map);
        default:
          break;
      }
      return null;
    }

    /// <summary>
    /// 配置、削除操作を行うインスタンスを作成
    /// </summary>
    /// <param name="name">操作の名前</param>
    /// <param name="value">操作の対象となるマップ座標</param>
    /// <returns>インスタンスを作成する場合はそのインスタンスを返却する</returns>
    private IOperation BuildOperation(OperationName name, MapCell value) {
      switch (name) {
        case OperationName.Place:
          return new PlaceOperation(value);
        case OperationName.Delete:
          return new DeleteOperation(value);
        case OperationName.DeleteAll:
          // The set of placed blocks is taken from the map at build time.
          return new DeleteAllOperation(map);
        default:
          break;
      }
      return null;
    }

    /// <summary>
    /// 移動操作を行うインスタンスを作成
    /// </summary>
    /// <param name="name">操作の名前</param>
    /// <param name="before">移動前のMapCell</param>
    /// <param name="after">移動後のMapCell</param>
    /// <returns>インスタンスを作成する場合はそのインスタンスを返却する</returns>
    private IOperation BuildOperation(OperationName name, MapCell before, MapCell after) {
      switch (name) {
        case OperationName.Move:
          return new MoveOperation(before, after);
      }
      return null;
    }

    /// <summary>
    /// 指定された操作に対し、逆の操作を返却する
    /// </summary>
    /// <param name="name">操作</param>
    private OperationName GetAntiOperationName(OperationName name) {
      switch (name) {
        case OperationName.Place:
          return OperationName.Delete;
        case OperationName.Delete:
          return OperationName.Place;
        case OperationName.DeleteAll:
          return OperationName.PlaceAll;
        case OperationName.Move:
          return OperationName.Move; 
        default:
          Debug.Log("Error: 予期しないOperationを変換しようとしています");
          return OperationName.Error;
      }
    }
    /// <summary>
    /// True when there is nothing to undo.
    /// </summary>
    public bool IsEmpty()
    {
        return stack.Count == 0;
    }
  }

  /// <summary>
  /// 操作の実行結果
  /// </summary>
  public class OperationResult {

    private OperationName name;
    private List<MapCell> value;

    /// <summary>
    /// 実行結果のコンストラクタ
    /// </summary>
    /// <param name="name">実行した操作の名前</param>
    /// <param name="value">実行結果の値</param>
    public OperationResult(OperationName name, List<MapCell> value) {
      this.name = name;
      this.value = value;
    }

    /// <summary>
    /// 実行結果のプロパティ
    /// </summary>
    public List<MapCell> Value {
      get {
        return value;
      }
    }
    /// <summary>
    /// 実行結果の名称プロパティ
    /// </summary>
    public OperationName Name {
      get {
        return name;
      }
    }
  }

}
