/*
 * Subclasses call GetTargetComponent to store the first MonoBehaviour on targetObject that
 * implements ITriggerTarget in target; if targetObject is null or nothing matches, it logs an
 * error, calls Debug.Break and leaves target as it was.
 */
using UnityEngine;

/*
 * Used as a base class for all the trigger objects
 */
public class TriggerBase : MonoBehaviour
{
    public GameObject targetObject;
    protected ITriggerTarget target;

    protected void GetTargetComponent()
    {
        if (targetObject == null)
        {
            Debug.LogError("Trigger target cannot be null");
            Debug.Break();
            return;
        }
        Component[] components = targetObject.GetComponents(typeof(MonoBehaviour));
        foreach (Component component in components)
        {
            if (component is ITriggerTarget)
            {
                target = component as ITriggerTarget;
                return;
            }
        }
        Debug.LogError("Cannot find ITriggerTarget from target object");
        Debug.Break();
    }
}
