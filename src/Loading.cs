/*
 * Shows a loading bar while the "Main" scene loads in the background. Start runs as a coroutine:
 * it waits one second, starts the load with activation held back, copies progress to the slider
 * each frame, then lets the scene activate.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    [SerializeField]
    private Slider _loadingBar;
    private AsyncOperation _async;

    IEnumerator Start()
    {
        // 1秒待つ
        yield return new WaitForSeconds(1.0f);

        // メインシーンを読み込む
        _async = SceneManager.LoadSceneAsync("Main");
        // 読み込んだシーンをアクティベートしないで待機させる
        _async.allowSceneActivation = false;

        // メインシーン読み込み完了の表示
        while (_async.progress < 0.9f)
        {
            // While activation is held back, Unity stops reporting progress at 0.9, so the loop
            // ends there and the bar is filled to 1 by hand afterwards.
            Debug.Log(_async.progress);
            _loadingBar.value = _async.progress;
            yield return 0;
        }

        Debug.Log("ロード完了");
        Sound.PlaySE("ok",-1);
        _loadingBar.value = 1;

        // メインシーンをアクティベートさせる
        _async.allowSceneActivation = true;

        yield return _async;

    }

    void Update()
    {

    }

}
