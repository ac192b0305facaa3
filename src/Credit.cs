/*
 * Leaves the credits for the title screen. The back button starts a coroutine that plays a sound,
 * waits 0.5 s, fades out over 1 s, removes enemy units and loads Title.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Credit : MonoBehaviour {

	public void OnClickBack() {
		StartCoroutine(BackToTitle());
	}

	/// <summary>
	/// タイトルに戻る
	/// </summary>
	/// <returns>The to title.</returns>
	IEnumerator BackToTitle() {
		Sound.PlaySE ("kettei-01");
		yield return new WaitForSeconds (0.5f);

		Screen.FadeOut (1.0f);
		yield return new WaitForSeconds (1.0f);

		UnitManager.RemoveAll (Unit.uParty.Enemy);
		SceneManager.LoadScene ("Title");
		Screen.FadeIn (1.0f);
	}
}
