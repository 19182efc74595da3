/*
 * A loading screen that fades in, starts loading a scene in the background once the fade ends, and
 * animates dots. It holds the scene back until loading reaches 0.9 or 30 seconds pass. It survives
 * the scene change, then fades out under the new UI Root and destroys itself.
 */
using UnityEngine;

public class SceneLoadingBehaviour : MonoBehaviour {

	private UIPanel panel;

	public UILabel dots;
	private string sceneName;

	private AsyncOperation async;
	private float pause=0.35f;
	private System.DateTime startTime;

	void Awake () {		
		panel=GetComponent<UIPanel>();
		panel.alpha = 0;
		dots.text=string.Empty;
	}
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
	}
	
	void OnLevelWasLoaded(int level)
	{
		Debug.Log("levelLoaded");
		
		transform.parent =GameObject.Find ("UI Root").transform;
		TweenAlpha.Begin(gameObject, 0.5f , 0).AddOnFinished(new EventDelegate(()=>{
			Destroy(gameObject);
		}));

		
	}

	public void Load(string sceneName){
		this.sceneName=sceneName;
		
		TweenAlpha.Begin(gameObject, 0.15f , 1);
		Invoke ("LoadGameScene", 0.15f);
		
		startTime=System.DateTime.Now;
		
	}
	
	private void LoadGameScene(){
		async=UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
		async.allowSceneActivation=false;
		
		InvokeRepeating("RefreshDots", Time.deltaTime, pause);
	}

	void RefreshDots(){

		if(dots.text.Length<3)
			dots.text="."+dots.text;
		else dots.text=string.Empty;

		// Unity's async progress stops at 0.9 while allowSceneActivation is false, so 0.9 means
		// loaded and waiting.
		if(async.progress>=0.9F || (System.DateTime.Now-startTime).TotalSeconds>30)
		{
			// Detached first, since DontDestroyOnLoad keeps only root objects across the scene
			// change.
			transform.parent=null;
			async.allowSceneActivation=true;
		}
	}

}
