/*
 * Clones the assigned gameManager object on Awake whenever GameManager.singleton is null.
 */
using UnityEngine;

public class AutoLoader : MonoBehaviour
{
    public GameObject gameManager;

    void Awake() {
        if(GameManager.singleton == null) {
            Instantiate(gameManager);
        }
    }
}
