using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shown while a scene loads in the background; UIManager runs the loading coroutine.
/// </summary>
public class LoadingPanel : BasePanel
{
    /// <summary>
    /// Loads the scene asynchronously and calls onLoaded once it is active.
    /// </summary>
    public IEnumerator LoadSceneInBackground(string sceneName, Action onLoaded)
    {
        Logger.Log("LoadingPanel: loading scene " + sceneName, Logger.LogMessageType.Normal);
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        while (!operation.isDone)
        {
            yield return null;
        }

        if (onLoaded != null)
        {
            onLoaded();
        }
    }
}
