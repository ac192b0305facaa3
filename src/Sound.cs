using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// BGMと効果音を鳴らす。音は Resources/Sound から読み込む
/// </summary>
public class Sound : MonoBehaviour
{
	public static Sound singleton = null;

	AudioSource _bgm;
	List<AudioSource> _channels = new List<AudioSource>();	// 効果音のチャンネル

	public static Sound GetInstance()
	{
		if (singleton == null)
		{
			GameObject gameObj = new GameObject ("Sound");
			// AddComponent で Awake が走り、singleton が入る
			gameObj.AddComponent<Sound> ();
			singleton._bgm = gameObj.AddComponent<AudioSource> ();
			singleton._bgm.loop = true;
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
	/// BGMをループ再生する。鳴っていたBGMは止まる
	/// </summary>
	public static void PlayBGM(string name)
	{
		GetInstance()._PlayBGM(name);
	}

	void _PlayBGM(string name)
	{
		_bgm.clip = Resources.Load<AudioClip> ("Sound/" + name);
		_bgm.Play ();
	}

	/// <summary>
	/// 効果音を鳴らす。チャンネルごとに1音で、同じチャンネルの前の音は止まる。-1 なら鳴っている音に重ねる
	/// </summary>
	public static void PlaySE(string name, int channel = 0)
	{
		GetInstance()._PlaySE(name, channel);
	}

	void _PlaySE(string name, int channel)
	{
		AudioClip clip = Resources.Load<AudioClip> ("Sound/" + name);
		if (channel < 0) {
			_bgm.PlayOneShot (clip);
			return;
		}
		while (_channels.Count <= channel) {
			_channels.Add (gameObject.AddComponent<AudioSource> ());
		}
		_channels [channel].clip = clip;
		_channels [channel].Play ();
	}
}
