/*
 * Provides a persistent full-screen color overlay that can cover, uncover and fade the view. Every
 * static call goes through GetInstance, which builds the overlay on first use, then forwards to an
 * instance method that recolors one shared Image. Each fade first sets its starting color with
 * _Hide, then starts a coroutine that changes only alpha once per frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Screen : MonoBehaviour
{
    Image ScreenImage;
	public static Screen singleton = null;


	/// <summary>
	/// Builds the overlay lazily as a screen-space canvas with sorting order 50, so it draws above
	/// canvases with lower order, holding a disabled Image that ignores raycasts and so never
	/// blocks clicks.
	/// </summary>
	public static Screen GetInstance()
	{
		if (singleton == null) // if singleton is not instantiated
		{
			GameObject gameObj = new GameObject ("HideScreen");
            gameObj.AddComponent<RectTransform>();
            Canvas canvas = gameObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 50; // ordered last
            CanvasScaler scaler = gameObj.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            Image image = gameObj.AddComponent<Image>();
            image.raycastTarget = false;

            // disable component till used
            image.enabled = false;
			// AddComponent runs Awake at once on this active object, which sets singleton, so the
			// next line can hand it the image.
			gameObj.AddComponent<Screen> ();

            singleton.ScreenImage = image;
		}
		return singleton;
	}

	/// <summary>
	/// Keeps one instance across scene loads; a second Screen destroys its own GameObject.
	/// </summary>
	void Awake()
	{
		if (singleton == null) {
			singleton = this;
		} else if (singleton != this) // another instance is trying to be set as singleton 
			Destroy(this.gameObject);	
		DontDestroyOnLoad (this.gameObject);
	}

    public static void Hide(float r = 0, float g = 0, float b = 0, float a = 1)
    {
        GetInstance()._Hide(r, g, b, a);
    }

    /// <summary>
    /// Alpha 1 covers the screen with a solid color; alpha 0 leaves the image enabled but
    /// invisible.
    /// </summary>
    void _Hide(float r = 0, float g = 0, float b = 0, float a = 1)
    {
        ScreenImage.color = new Color(r, g, b, a);
        ScreenImage.enabled = true;
    }

    public static void Show()
    {
        GetInstance()._Show();
    }

    void _Show()
    {
        ScreenImage.enabled = false;
    }

    public static void FadeOut(float time = 1)
    {
        GetInstance()._FadeOut(time);
    }

    void _FadeOut(float time = 1)
    {
        _Hide(0, 0, 0, 0);
        StartCoroutine(_FadeOutScreen(time));
    }

    IEnumerator _FadeOutScreen(float time = 1)
    {
        singleton.enabled = true;
		float currentTime = 0;
        // RGB is kept from _Hide, which picks a black or white fade. With time 1 and 0.25 s
        // frames, alpha goes 0.25, 0.5, 0.75, 1, and the image stays on, covering the screen.
        Color c = ScreenImage.color;
		while (currentTime < time) {
			currentTime += Time.deltaTime;
            c.a = Mathf.Clamp01(currentTime / time);
            ScreenImage.color = c;
			yield return 0;
		}
		singleton.enabled = false;
    }

    public static void FadeIn(float time = 1)
    {
        GetInstance()._FadeIn(time);
    }

    void _FadeIn(float time = 1)
    {
        _Hide(0, 0, 0, 1);
        StartCoroutine(_FadeInScreen(time));
    }

    IEnumerator _FadeInScreen(float time = 1)
    {
        singleton.enabled = true;
        float currentTime = time;
        Color c = ScreenImage.color;
        // Counts down until below zero, so alpha ends clamped at 0 before the image is turned off.
        while (currentTime >= 0)
        {
            currentTime -= Time.deltaTime;
            c.a = Mathf.Clamp01(currentTime / time);
            ScreenImage.color = c;
            yield return 0;
        }
        ScreenImage.enabled = false;
        singleton.enabled = false;
    }

    public static void WhiteOut(float time = 1)
    {
        GetInstance()._WhiteOut(time);
    }

    void _WhiteOut(float time = 1)
    {
        _Hide(1, 1, 1, 0);
        StartCoroutine(_FadeOutScreen(time));
    }

    public static void WhiteIn(float time = 1)
    {
        GetInstance()._WhiteIn(time);
    }

    void _WhiteIn(float time = 1)
    {
        _Hide(1, 1, 1, 1);
        StartCoroutine(_FadeInScreen(time));
    }
}
