using UnityEngine;
using RENROREX.Signals;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Oscillates its MovableElement children between their start position and start plus amplitude,
/// each child phase-shifted by PhaseOffsetPerChild.
/// </summary>
[AddComponentMenu("Fail Plane/Moving element parent")]
public class MovingElementParent : MonoBehaviour, IChainListener, ITriggerTarget {
	public RENROREX.Easing.EaseType easeType;
	public RENROREX.EasingFunction easeFunc;

	public float activationDelay;
	public Vector3 amplitude;	/* amplitude vector to edit: X, Y and Z are added to
									the starting position of the child objects */
	public bool resetOnActivate;/* reset to original position when activated */
	public bool isActive;		/* Is the engine active on level start? */
	public bool prewarm;		/* Move the object to the beginning at level start */
	public bool singleShot;		/* Only work once. It wont repeat even if it is
									activated again */
	public bool alwaysActive;

	
	/* flags that are copied once when the level starts, subsequent restarts obey
	 these, and not the value of the inspector */
	private bool runIsActive;
	private bool runPrewarm;
	private bool runSingleShot;
	private bool runNoLooping;
	private bool runResetOnActivate;
	private float runDelayTime;
	
	
	/** number of seconds in one period of the oscillation.
	 * Is used as Divider so it can't be set to zero */
	public float Duration = 1.0f;
	public bool noLooping; // should the movement be repeated?
	
	public struct Child {
		public GameObject	childObject;
		public Vector3 originalPosition;
		public Transform cachedTransform;
	}
	public float PhaseOffsetPerChild;
	
	private List<Child>	animatedChildren;
	
	private float time;
	private bool fired;
	

	/// <summary>
	/// Reset copies the inspector flags before Activate reads them; children must be gathered
	/// before prewarm positions them.
	/// </summary>
	void Start () {
		Reset();
		if (runIsActive)
			Activate();
		
		GetChildren();
		
		easeFunc = RENROREX.Easing.GetEasingFunction(easeType);
		/* prewarm the position of all children */
		if (runPrewarm)
			UpdateChildren(0f);
	}
	
	void FixedUpdate () {
		// Guards the division by Duration below.
		if (!runIsActive || Duration<0.0000001)
			return;
		
		runDelayTime -= Time.fixedDeltaTime;
		if (runDelayTime > 0)
			return;
		
		time += Time.fixedDeltaTime;
		
		UpdateChildren(time);
		
		/* not looping -> remove after half a period */
		if (runNoLooping) {
			// Half a period is one full sweep from start to end, so a non-looping run stops at the
			// far end.
			if (time / Duration >= 0.5f) {
				runIsActive = false;
				return;
			}
		}
	}
	
	private void UpdateChildren(float updateTime) {
		/* go over all child objects */
		float PhaseOff = 0;
		for (int i=0; i<animatedChildren.Count; i++) {
			Child child = animatedChildren[i];
			
			/** phase goes from 0 to 1 repeatedly */
			float phase = ((updateTime+PhaseOff) % Duration) / Duration;
			
			bool negate = false;
			if (phase >= 0.5f) {
				negate = true;
				phase -= 0.5f;
			}
			// Folds the period into a triangle wave: phase 0.25 becomes 0.5, phase 0.75 becomes
			// 0.5 on the way back.
			phase *= 2;
			
			if (negate) {
				phase = 1.0f - phase;
			}
			
			Vector3 startVector 	= child.originalPosition;
			Vector3 endVector 		= startVector + amplitude;
			Vector3 newPosition 	= new Vector3();
			
			/* eased interpolation between startVector and endVector, percentage taken from phase: */
			newPosition.x = easeFunc(startVector.x, endVector.x, phase);
			newPosition.y = easeFunc(startVector.y, endVector.y, phase);
			newPosition.z = easeFunc(startVector.z, endVector.z, phase);
			
			child.cachedTransform.position = newPosition;
			
			PhaseOff += PhaseOffsetPerChild;
		}
	}
	

	/// <summary>
	/// Restores run flags from the inspector values and rewinds time; children are not moved here.
	/// </summary>
	public void Reset() {
		fired = false;
		time = 0.0f;
		runIsActive = isActive;
		runPrewarm=prewarm;
		runSingleShot=singleShot;
		runNoLooping=noLooping;
		runResetOnActivate=resetOnActivate;
		runDelayTime=activationDelay;
	}
	
	public void Activate() {
		// A single-shot element ignores activation after its first one, until Reset clears fired.
		if (runSingleShot && fired)
			return;
		
		if (runResetOnActivate) {
			Reset();
		}
		
		runIsActive=true;
		// The delay restarts on every activation, even without a reset.
		runDelayTime=activationDelay;
		fired = true;
	}
	
	public void Deactivate() {
		runIsActive=false;
	}
	
	
	class ChildNameComparer : Comparer<Child>
	{
		public override int Compare (Child o1, Child o2) {
			// Operands are swapped, so children are sorted by name in descending order, which
			// decides who gets which phase offset.
			return o2.childObject.name.CompareTo(o1.childObject.name);
		}
	}
	
	private void GetChildren () {
		/* get all children that are tagged as movable */
		List<Child> children = new List<Child>();
		for (int i=0; i<gameObject.transform.childCount; i++) {
			GameObject childObject = transform.GetChild(i).gameObject;
			if (childObject.GetComponent<MovableElement>() == null)
				continue;
			Child c;
			c.childObject = childObject;
			// World position is stored, and UpdateChildren writes world positions back.
			c.originalPosition = childObject.transform.position;
			c.cachedTransform = childObject.transform;
			children.Add(c);
		}
		children.Sort(new ChildNameComparer());
		
		/* store it away */
		animatedChildren = children;
	}
	
	
	public void TriggerActivate() {
		Activate();
	}
	
	public void TriggerDeactivate() {
		Deactivate();
	}
	
	public void Listen<T>(T e) {
		if (e is StageReset) {
			Reset();
			UpdateChildren(0);
		} else if (e is RestartFromCheckpoint && !alwaysActive) {
			Reset();
			UpdateChildren(0.0f);
		}
	}
}
