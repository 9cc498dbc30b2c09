/*
 * Shows a medal by moving this object's sprite animator to the given frame.
 */
using UnityEngine;
public class ScoreMedal : MonoBehaviour {

	public void SetMedal(int frame) {
		transform.GetComponent<tk2dSpriteAnimator>().SetFrame(frame);
	}
}
