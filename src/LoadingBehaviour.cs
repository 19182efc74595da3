/*
 * Starts an asynchronous load of the scene named by sceneName a tenth of a second after Start.
 */
using UnityEngine;

public class LoadingBehaviour : MonoBehaviour {
    public string sceneName;

    private AsyncOperation async;

    float amount = 0.02f;

	void Start () {
        Invoke("LoadGameScene", 0.1f);
	}

    void LoadGameScene() {
        async = Application.LoadLevelAsync(sceneName);
	}
}
