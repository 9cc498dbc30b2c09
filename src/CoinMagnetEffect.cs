using UnityEngine;

/// <summary>
/// Keeps the effect at its starting world rotation while it follows a rotating parent.
/// </summary>
public class CoinMagnetEffect : MonoBehaviour {
	
	//keep original rotation
	Quaternion rotate;
	
	// Use this for initialization
	void Awake () {
		rotate = transform.rotation;
	}
	
	// Late Update is called once per frame after draw
	void LateUpdate () {
		// Runs after movement so the parent's rotation from this frame is undone.
		transform.rotation = rotate;
	}
}
