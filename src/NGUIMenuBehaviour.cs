/*
 * Base for menu panels that fade in and out. Init must run first: it caches the panel and the
 * parent's MenuManager and leaves the menu hidden. Open activates the menu and calls Reset before
 * fading in, and Close fades out and then deactivates it. Each optional callback runs when its
 * fade ends.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public abstract class NGUIMenuBehaviour : MonoBehaviour
{
	private UIPanel panel;
	protected MenuManager menuManager;
	public delegate void VoidCallback();
	private float fadeDuration=0.2F;

	public void Init()
	{
		gameObject.SetActive(true);
		panel=GetComponent<UIPanel>();
		panel.alpha=0;
		menuManager=transform.parent.GetComponent<MenuManager>();
		gameObject.SetActive(false);
	}

	public void Open(VoidCallback callback=null)
	{
		panel.alpha=0;
		gameObject.SetActive(true);
		Reset();
		TweenAlpha tweener=TweenAlpha.Begin(gameObject, fadeDuration, 1);
		// A Close still fading out on the same tween must not deactivate the menu when this fade ends.
		tweener.onFinished.Clear();
		if(callback!=null)
		{			
			EventDelegate del=null;
			// The delegate removes itself after it runs, so a later fade on the same tween does
			// not call it again.
			del=new EventDelegate(()=>{
				
				callback();
				tweener.RemoveOnFinished(del);
			});
			tweener.AddOnFinished(del);
		}
	}

	public void Close(VoidCallback callback=null)
	{
		TweenAlpha tweener=TweenAlpha.Begin(gameObject, fadeDuration, 0);
		EventDelegate del=null;
		del=new EventDelegate(()=>{
			gameObject.SetActive(false);
			if(callback!=null ) callback();
			tweener.RemoveOnFinished(del);
		});
		tweener.AddOnFinished(del);
	}

	protected abstract void Reset();
}
