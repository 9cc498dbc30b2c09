/*
 * Replaces the object's sprite animator at start with a UI-time animator that uses the same
 * library and default clip and plays automatically, then removes the original.
 */
using UnityEngine;

public class AnimatedSagaMapDecos : MonoBehaviour {
	
	private float deltaTime;
	private float timeReset;
	
	void Start () {
		tk2dSpriteAnimator animator = GetComponent<tk2dSpriteAnimator>();
		tk2dUISpriteAnimator newAnimator = gameObject.AddComponent<tk2dUISpriteAnimator>();
		
		newAnimator.Library = animator.Library;
		newAnimator.DefaultClipId = animator.DefaultClipId;
		newAnimator.playAutomatically = true;
		
		Destroy(animator);
	}
	
	void Update () {
	}
}
