/*
 * Animates the object's height scale at random. Each cycle picks a target from 0.15 to 1 and a
 * speed from 1 to 3, then moves toward the target as a timer runs down.
 */
using UnityEngine;

public class ScienceHudRandomScaler : MonoBehaviour
{
    private float animTime = 1.0f;
    private float scaleFactor = 1.0f;
    private Vector3 scalingVector = new Vector3(1.0f, 1.0f, 1.0f);
    private float rndSpeed = 1.0f;

    void Update() 
    {
        animTime -= Time.deltaTime * rndSpeed;
        if (animTime < 0.0f)
        {
            scaleFactor = Random.Range(0.15f, 1.0f);
            animTime = 1.0f;
            rndSpeed = Random.Range(1.0f, 3.0f);
        }

        // Lerps from the current scale with a growing factor, so it closes in faster near the end
        // of the cycle; x and z stay at 1.
        scalingVector.y = Mathf.Lerp(transform.localScale.y, scaleFactor, 1.0f - animTime);
        transform.localScale = scalingVector;
    }
}
