/*
 * On the first trigger entry, provided a UIController exists, starts a 0.5 s countdown; Update
 * then hides vanishObject while counting and shows msgString as a popup when the timer crosses
 * zero.
 */
using UnityEngine;

/*
* Checks the collider for triggers, and sets a counter.
*/
public class TutorialPopUpTrigger : MonoBehaviour
{
    public string msgString;
    public GameObject vanishObject;
    
    float popUpTimer;
    bool hitOnce = false;

    void Start()
    {

    }

    void Update()
    {
        if(popUpTimer > 0)
        {

            popUpTimer -= Time.deltaTime;
            // The timer only runs while it is above zero, and hitOnce blocks any restart, so the
            // popup shows once.
            if(popUpTimer <= 0)
            {
                //Bring Pop Up
                UIController.Instance.ShowPopUp(msgString);
              
            }

            if (vanishObject != null)
            {
                vanishObject.SetActive(false);
            }
        }
    }

	void OnTriggerEnter2D ()
	{
	    if(UIController.Instance != null)
	    {
            if (!hitOnce)
            {
                popUpTimer = 0.5f;
                hitOnce = true;
            }
	    }
	}
}
