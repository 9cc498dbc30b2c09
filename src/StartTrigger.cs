using UnityEngine;

/// <summary>
/// Trigger which determines the enabling of a target element.
/// </summary>
[AddComponentMenu("Fail Plane/Moving element start trigger")]
public class StartTrigger : TriggerBase 
{
	// Use this for initialization
	void Start () 
	{
		GetTargetComponent();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// Any 2D collider entering activates the target, with no filtering. The target is resolved in
	/// Start.
	/// </summary>
	void OnTriggerEnter2D(Collider2D coll) 
	{
		Utils.DebugLog( "Trigger entered, Activating target" );
		target.TriggerActivate();
	}
}
