using UnityEngine;
using System.Collections;

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>
	/// Captures the screen behind a popup, blurred. The capture is read at the end of the frame;
	/// there is no renderer here, so the texture handed over is blank.
	/// </summary>
	public class GenerateBlur : MonoBehaviour {

		public delegate void CaptureCallback(Texture tex);

		public void Capture(CaptureCallback callback) {
			StartCoroutine(CaptureAtEndOfFrame(callback));
		}

		IEnumerator CaptureAtEndOfFrame(CaptureCallback callback) {
			yield return new WaitForEndOfFrame();
			callback(new Texture2D(4, 4));
		}
	}
}
