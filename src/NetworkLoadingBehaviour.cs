/*
 * A loading overlay that lives across scenes. Instance creates it from the NetworkLoading resource
 * under UI Root on first use, and Awake keeps one copy and destroys any extra. StartLoading and
 * EndLoading fade it in and out. Calls are not counted, so a single EndLoading hides it even while
 * other requests are still running.
 */
using UnityEngine;

public class NetworkLoadingBehaviour : MonoBehaviour {

	private static NetworkLoadingBehaviour instance;
	public static NetworkLoadingBehaviour Instance{
		get{
			if(!instance)
				instance=NGUITools.AddChild(GameObject.Find("UI Root"), Resources.Load("NetworkLoading")as GameObject).GetComponent<NetworkLoadingBehaviour>();
			return instance;
		}
	}
	private bool isLoading;
	
	private UIPanel panel;
	public bool IsLoading{
		get{return isLoading;}
	}
	
	// Use this for initialization
	void Awake () {
		panel=GetComponent<UIPanel>();
		panel.alpha = 0;
		
		if(instance == null) { instance = this; }
		
		if(this != instance) { Destroy(gameObject); }
		else { DontDestroyOnLoad(gameObject); }
		
	}
	
	void OnLevelWasLoaded(int level)
	{
		transform.parent =GameObject.Find ("UI Root").transform;
	}

	public void StartLoading(){
		isLoading=true;
		TweenAlpha.Begin(gameObject, 0.15f, 1);
	}
	public void EndLoading(){
		isLoading=false;
		TweenAlpha.Begin(gameObject, 0.15f, 0);
	}
}
