/*
 * When any 2D trigger enters, fades the arrow's material alpha down by 2 per second from its
 * starting colour, then destroys this GameObject 0.5 s after the alpha reaches zero.
 */
using UnityEngine;

/*
 * Once arrow is used to point the section todo somerhing, will fade away.
 */
public class TutorialArrowFade : MonoBehaviour
{
    public GameObject arrowObj;
    bool fadeActive = false;
    Color fadeColor;
    

	public void Start()
	{
		fadeColor = arrowObj.renderer.material.color;

	}

    void Update()
    {
        if(fadeActive)
        {

            if (fadeColor.a >= 0.0F)
            {
                arrowObj.renderer.material.color = fadeColor;
                fadeColor.a -= Time.deltaTime * 2;
            }

            if(fadeColor.a <= 0)
            {
                Destroy(this.gameObject, 0.5f);
            }

        }
       
    }

    void OnTriggerEnter2D()
    {
        if(!fadeActive)
        {
            fadeActive = true;
        }
    }
}
