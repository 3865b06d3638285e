/*
 * The game model's states; GameController gates its mouse handling on Moving and Playing.
 */
namespace ZENDENIA.Core.Model
{
    public enum State
    {
        Booting,
        Init,
        CompleteLoadStage,
        Editing,
        Delete,
        Select,
        Placing,
        Moving,
        PreEditing,
        PrePlaying,
        Playing,
        Clear
    }
}
