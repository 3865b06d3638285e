/*
 * Each Load method starts an asynchronous load of one scene, using the name from
 * SceneList.GetName, in the default single mode that replaces the current scene. The returned
 * operation is discarded, so callers cannot wait for the load to finish.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SceneTransitionUtility
{
    public static void LoadTitleScene()
    {
        SceneManager.LoadSceneAsync(SceneList.GetName(Scene.Title));
    }

    public static void LoadSettingScene()
    {
        SceneManager.LoadSceneAsync(SceneList.GetName(Scene.Setting));
    }

    public static void LoadGameScene()
    {
        SceneManager.LoadSceneAsync(SceneList.GetName(Scene.Game));
    }

    public static void LoadClearScene()
    {
        SceneManager.LoadSceneAsync(SceneList.GetName(Scene.Clear));
    }

    public static void LoadSelectScene()
    {
        SceneManager.LoadSceneAsync(SceneList.GetName(Scene.Select));
    }

    public static void LoadCreditScene()
    {
        SceneManager.LoadSceneAsync(SceneList.GetName(Scene.Credit));
    }

    public static void ExitGame()
    {
        // Application.Quit has no effect when running in the editor.
        Application.Quit();
    }
}
