/*
 * Gives the plane extra lives equal to the power-up level and shows them as numbered icons under a
 * UI object named rubberPlane, which is found and hidden when the power-up is built. Each hit
 * message makes the icon for the current life count transparent and removes one life. Restarting
 * from a checkpoint refills the lives while the power-up is enabled. Menu messages show the icons
 * only during play, pause and crash.
 */
using UnityEngine;
using RENROREX;
public class RubberPlanePowerUp : PowerUp
{
    public GameObject rubberPlaneUI;
    public int lifes;
    private Color alpha = new Color(1f, 1f, 1f, 1f);

    public RubberPlanePowerUp()
    {
        rubberPlaneUI = GameObject.Find("rubberPlane");
        rubberPlaneUI.SetActive(false);
    }

    public override void Reset()
    {
        RubberPlaneActive(false);
        // After the icons are hidden, lives reset to one; ApplyEffect later sets them from the
        // level.
        lifes = 1;
    }

    public override bool ApplyEffect()
    {
        // Example: level 2 gives two lives, shown by the children named 1 and 2.
        lifes = Level;
        RubberPlaneActive(true);
        return true;
    }

    public override void ApplyFixedUpdate(FlyController controller)
    {

    }

    public override void ApplyUpdate()
    {

    }
    public override void ApplyVisual()
    {


    }
    private void RubberPlaneUpdate(int lifes)
    {

        alpha.a = 0;
        // The child named after the current life count, such as 2 when two lives remain, is made
        // transparent; the sound plays only if the UI is visible.
        GameObject icon = rubberPlaneUI.gameObject.transform.FindChild(lifes.ToString()).gameObject;
        icon.SetActive(true);
        icon.GetComponent<SpriteRenderer>().color = alpha;
        if (rubberPlaneUI.activeSelf)
            rubberPlaneUI.audio.Play();
    }

    public void RubberPlaneActive(bool activate)
    {
        rubberPlaneUI.SetActive(activate);
        // Children 1 to 3 must exist. Those up to the life count are shown opaque when activating
        // and transparent when deactivating, and the rest are hidden.
        for (int i = 1; i < 4; i++)
        {
            GameObject icon = rubberPlaneUI.gameObject.transform.FindChild(i.ToString()).gameObject;

            if (i <= lifes)
            {
                alpha.a = activate ? 1 : 0;
                icon.SetActive(true);
                icon.GetComponent<SpriteRenderer>().color = alpha;
            }
            else
            {
                icon.SetActive(false);
            }
        }
    }

    public override void Listen<T>(T message)
    {
        if (message is MenuVisible)
        {
            MenuVisible msg = message as MenuVisible;

            if(msg.State == UIController.MenuState.Ingame || msg.State == UIController.MenuState.Pause || msg.State == UIController.MenuState.Crash) {
        		rubberPlaneUI.SetActive( true );
			} else {
				rubberPlaneUI.SetActive( false );
			}
		}
        else if (message is StageFinished)
        {
            rubberPlaneUI.SetActive(false);
        }
        else if (message is RubberPlaneHit)
        {
            if (lifes > 0)
            {
                RubberPlaneUpdate(lifes);
                // With no lives left, a hit does nothing.
                lifes--;
            }
        }
        else if (message is RestartFromCheckpoint)
        {
            if (Enabled)
            {
                lifes = Level;
                RubberPlaneActive(true);
            }
        }
        else if (message is ConsumePowerUp)
        {
            ConsumePowerUp msg = message as ConsumePowerUp;
            if (msg.Type == PowerUpType.RubberPlane)
            {
                lifes = Level;
                // Shows an icon for each life, the new one too, and keeps the counter shown or hidden.
                bool shown = rubberPlaneUI.activeSelf;
                RubberPlaneActive(true);
                rubberPlaneUI.SetActive(shown);
            }
        }
    }

}
