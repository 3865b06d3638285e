using UnityEngine;
using UniRx;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the error sound whenever PlayErrorSE fires; Initialize must run before anything pushes to
/// it.
/// </summary>
public class GameSceneView : MonoBehaviour
{
    public Subject<Unit> PlayErrorSE = new Subject<Unit>();
    
    private AudioPlayer audioPlayer;

    public void Initialize()
    {
        // Finds the audio player by tag, unlike MapView which finds it by name.
        audioPlayer = GameObject.FindWithTag("AudioPlayer").GetComponent<AudioPlayer>();
        PlayErrorSE.Subscribe(_ =>
        {
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Error);
        });
    }
    
}
