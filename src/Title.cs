/*
 * Title screen: Start plays music and fades in. The start and credit buttons each run a coroutine
 * that plays a sound, waits 0.5 s, fades out over 1 s, then loads the Game or Credit scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Title : MonoBehaviour {
	public GameObject titleLogo;				// タイトルのロゴ
	public GameObject startButtom;				// スタートボタン
	public GameObject creditButton;				// クレジットボタン

	// Use this for initialization
	void Start () {
		Sound.PlayBGM ("なぞなぞ");
		Screen.FadeIn (1.0f);
	}

	public void OnClickStart() {
		StartCoroutine(GameStart());	// ゲーム開始
	}

	IEnumerator GameStart() {
		Sound.PlaySE ("kettei-01");
		yield return new WaitForSeconds(0.5f);
		// Only the start path also plays "kaidan" before fading.
		Sound.PlaySE("kaidan");
		Screen.FadeOut (1.0f);
		yield return new WaitForSeconds (1.0f);
		SceneManager.LoadScene ("Game");
		Screen.FadeIn (1.0f);
	}


	public void OnClickCredit() {
		StartCoroutine(GotoCredit());	// クレジット表示
	}

	IEnumerator GotoCredit() {
		Sound.PlaySE ("kettei-01");
		yield return new WaitForSeconds(0.5f);

		Screen.FadeOut (1.0f);
		yield return new WaitForSeconds (1.0f);

		SceneManager.LoadScene ("Credit");
		Screen.FadeIn (1.0f);
	}

}
