using UnityEngine;

public class KeyController {

	/// <summary>
	/// テンキーの方向 ("X" または "Y" で -1, 0, 1)。7 9 1 3 は斜め
	/// </summary>
	public static int GetPressKey(string axis) {
		for (int n = 1; n <= 9; n++) {
			if (Input.GetKey (KeyCode.Keypad0 + n)) {
				// 1 2 3 が下の段、7 8 9 が上の段
				return axis == "X" ? (n - 1) % 3 - 1 : (n - 1) / 3 - 1;
			}
		}
		return 0;
	}
}
