/*
 * Shows one power-up's level on the power-up menu. It refreshes when that menu opens, when its
 * type is consumed, and after every power-up reset. The sprite reflects the level, and at the
 * maximum level the buy button switches to frame 2 and its parent's collider is disabled.
 */
using UnityEngine;
using RENROREX.Signals;

public class UIPowerUpLevel : MonoBehaviour, IChainListener {

    public Sprite[] lvlSprites;
    public TextMesh lvlText;
    public PowerUpType type;
    public tk2dSpriteAnimator button;
	

    void SetLevel(int level)
    {

        // A level with no matching sprite keeps the current sprite; the text is hidden on every
        // call.
        if (level < lvlSprites.Length)
        {
            GetComponent<SpriteRenderer>().sprite = lvlSprites[level];
        }
        lvlText.renderer.enabled = false;
        // Example: level 3 equals MAX_LEVEL and gives frame 2 with no collider, while levels 0 to
        // 2 give frame 0 with the collider enabled.
        if (level == PowerUpManager.MAX_LEVEL)
        {
            button.SetFrame(2);
            button.gameObject.transform.parent.collider.enabled = false;
        }
        else
        {
            button.SetFrame(0);
            button.gameObject.transform.parent.collider.enabled = true;
        }
    }

    public void Listen<T>( T message ) {
		
		if ( message is MenuVisible ) {
			MenuVisible msg = message as MenuVisible;
			
			if ( msg.State == UIController.MenuState.PowerUps ) {

                
				PowerUp pup = PowerUpManager.Instance.GetPowerUp( type );
				if ( pup != null ) {
                    SetLevel(pup.Level);
				}
			}
		 
		}
		else if ( message is ConsumePowerUp ) {
			ConsumePowerUp msg = message as ConsumePowerUp;
			if ( msg.Type == type ) {
				PowerUp pup = PowerUpManager.Instance.GetPowerUp( type );
				if ( pup != null ) {

                    SetLevel(pup.Level);
				}
			}
		}
		else if ( message is ResetPowerUps ) {
			PowerUp pup = PowerUpManager.Instance.GetPowerUp( type );
			if ( pup != null ) {

                    SetLevel(pup.Level);
			}
		}
	}

}
