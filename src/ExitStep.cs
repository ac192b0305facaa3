/*
 * Launches instances from a static pool that FieldManager.Awake creates.
 */
using UnityEngine;

public class ExitStep : Token {

	static public TokenMgr<ExitStep> Manager = null;

	static public ExitStep Create(float posX, float posY) {
		return Manager.Launch (posX, posY);
	}
}
