/*
 * Waits delay seconds, then sends the object once to endPoint's position at that moment with
 * iTween over animationtime seconds. It either ping-pongs or plays once, and eases with
 * easeInOutQuad or moves linearly.
 */
using UnityEngine;

public class MovingElement : MonoBehaviour {

	public GameObject endPoint;
	public float animationtime;
	public float delay;
	public bool looping;
	public bool easing;
		
	private bool delayAnimation = true;


	/// <summary>
	/// Counts down the delay each frame, then starts the tween once.
	/// </summary>
	void Update () {
		if (delayAnimation) {
			// The public delay field itself counts down. For example, a delay of 0.5 at 60 fps
			// reaches zero after about 30 frames, and a delay of 0 or less starts the tween on the
			// first Update.
			delay -= Time.deltaTime;
			if (delay <= 0)
				StartAnimate();
		}
	}
	
	void StartAnimate() {
		delayAnimation = false;
		if (easing) {
			if (looping) {
				iTween.MoveTo(gameObject, iTween.Hash("position", endPoint.transform.position, "easeType", "easeInOutQuad", "loopType", "pingPong", "time", animationtime));
			} else {
				iTween.MoveTo(gameObject, iTween.Hash("position", endPoint.transform.position, "easeType", "easeInOutQuad", "loopType", "once", "time", animationtime));
			}
		} else {
			if (looping) {
				iTween.MoveTo(gameObject, iTween.Hash("position", endPoint.transform.position, "easeType", iTween.EaseType.linear, "loopType", "pingPong", "time", animationtime));
			} else {
				iTween.MoveTo(gameObject, iTween.Hash("position", endPoint.transform.position, "easeType", iTween.EaseType.linear, "loopType", "once", "time", animationtime));
			}
		}
	}
}
