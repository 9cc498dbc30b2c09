using UnityEngine;

/* Attach this to the object with the material to be
 *  scrolled
 */
public class UVScroller : MonoBehaviour
{
    // Attach the material that is to be scrolled
    // Here we assume it is the main texture of the material
	
    public bool xOrY;
    public float animSpeed = 1.0f;
    private Vector2 UVScrollOffset = new Vector2(0.0f, 0.0f);
    private Vector2 uvScrollV = new Vector2();
    private float yScrollV = 0.0f;
    public GameObject objToFollow;
    
    public float scaleValue = 100;
    public bool useInSagaMap = false;
    
	
	// Set up control parameters
	void Start () 
	{
		//store the original values, we will use this to calc the incremental changes required
		uvScrollV = renderer.material.mainTextureOffset;
	}

    void Update()
    {
	// In map mode the texture follows the target's height: at y = 250 with scaleValue 100 the
	// offset is -2.5. The scroll speed below is never used in this mode.
	if (useInSagaMap) {
			if (objToFollow) {
				uvScrollV.y = -(objToFollow.transform.position.y / scaleValue);
				renderer.material.mainTextureOffset = uvScrollV;
			}
			return;
		}
		
        if (xOrY)
        {
            // This adds up an offset that grows without bound; with animSpeed 1 it moves one whole
            // texture width per second.
            UVScrollOffset.x += tk2dUITime.deltaTime * animSpeed;
        }
        else
        {
            UVScrollOffset.y += tk2dUITime.deltaTime * animSpeed;
        }


        renderer.material.mainTextureOffset = uvScrollV + UVScrollOffset;
    }
}
