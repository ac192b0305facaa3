using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// メッセージウィンドウに文章を表示する
/// </summary>
public class Message : MonoBehaviour
{
	/// <summary>表示時間を指定しない時の表示時間(秒)</summary>
	private const float DEFAULT_TIME = 2.0f;

	public static Message singleton = null;

	GameObject _window;
	Text _text;
	float _time;	// 残りの表示時間。負なら次のメッセージまで出したまま

	public static Message GetInstance()
	{
		if (singleton == null)
		{
			GameObject gameObj = new GameObject ("Message Canvas");
			gameObj.AddComponent<RectTransform>();
			Canvas canvas = gameObj.AddComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			// Picture (1) より手前、Screen (50) より奥
			canvas.sortingOrder = 10;
			CanvasScaler scaler = gameObj.AddComponent<CanvasScaler>();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			// AddComponent で Awake が走り、singleton が入る
			gameObj.AddComponent<Message> ();

			GameObject window = new GameObject ("MessageWindow");
			RectTransform windowRect = window.AddComponent<RectTransform>();
			windowRect.SetParent (gameObj.transform, false);
			windowRect.localPosition = new Vector2 (0, -180);	// 画面の下
			windowRect.sizeDelta = new Vector2 (600, 80);
			window.AddComponent<CanvasRenderer>();
			window.AddComponent<Image>().color = new Color (0, 0, 0, 0.6f);

			GameObject text = new GameObject ("MessageText");
			text.AddComponent<RectTransform>().SetParent (window.transform, false);
			text.AddComponent<CanvasRenderer>();
			singleton._text = text.AddComponent<Text>();
			singleton._window = window;
			window.SetActive (false);
		}
		return singleton;
	}

	void Awake()
	{
		if (singleton == null) {
			singleton = this;
		} else if (singleton != this)
			Destroy(this.gameObject);
		DontDestroyOnLoad (this.gameObject);
	}

	/// <summary>
	/// text を time 秒表示する。time が負なら次のメッセージが出るまで表示したまま
	/// </summary>
	public static void Exec(string text, float time = DEFAULT_TIME)
	{
		GetInstance()._Exec(text, time);
	}

	void _Exec(string text, float time)
	{
		_text.text = text;
		_time = time;
		_window.SetActive (true);
	}

	void Update()
	{
		if (_time < 0 || !_window.activeSelf) {
			return;
		}
		_time -= Time.deltaTime;
		if (_time <= 0) {
			_window.SetActive (false);
		}
	}
}
