/*
 * Any 2D trigger entry deactivates the target that GetTargetComponent resolved at Start.
 */
using UnityEngine;

[AddComponentMenu("Fail Plane/Moving element end trigger")]
public class EndTrigger : TriggerBase
{
    void Start()
    {
        GetTargetComponent();
    }

    void Update()
    {       
    }

	void OnTriggerEnter2D(Collider2D coll)
    {
        Utils.DebugLog("Trigger entered, Deactivating target");
        target.TriggerDeactivate();
    }
}
