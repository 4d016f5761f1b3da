using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves between scenes. isTransitioning is true from the request until the new scene has run a
/// frame; the loading overlay is hidden once it has.
/// </summary>
public class ScreenManager : Singleton<ScreenManager>
{
    public bool isTransitioning;

    private void Awake()
    {
        Immortalize();
    }

    public void Load(string sceneName)
    {
        StartCoroutine(Loading(sceneName));
    }

    IEnumerator Loading(string sceneName)
    {
        isTransitioning = true;
        SceneManager.LoadScene(sceneName);
        yield return null;
        isTransitioning = false;
        LoadingPanel.Instance.HideLoading();
    }
}
