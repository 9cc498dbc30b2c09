/*
 * Updates a retry button whenever a menu becomes visible. On a challenge stage's crash or pause
 * menu, it shows the remaining tries and disables the button when none are left. In every other
 * case the button is enabled and the counter is hidden.
 */
using UnityEngine;
using RENROREX.Signals;

public class RetryButton : MonoBehaviour,IChainListener {

	
	public GameObject counterBox;
    public TextMesh counterText;
    public TextMeshParameters counterTextParameters;

    public tk2dSpriteAnimator button;

    void Awake()
    {
        counterTextParameters = new TextMeshParameters(counterText);
    }

    public void Listen<T>(T message)
    {
        if (message is MenuVisible)
        {
            MenuVisible msg = message as MenuVisible;

            // The current stage is looked up on every menu change, so StageManager must have a
            // current stage whenever menus switch.
            if (StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage).LevelType == StageType.Challenge)
            {
                if (msg.State == UIController.MenuState.Crash ||
                    msg.State == UIController.MenuState.Pause)
                {
                    int tries = Statistics.Instance().GetStageTries(StageManager.Instance.CurrentStage);
            		counterBox.SetActive( true );
                    Localizer.ResolveDynamicToTextMesh(counterText, counterTextParameters, "STR_SRC52", tries);
                    // With tries at 0 or below, the button shows frame 2 and its collider is off;
                    // otherwise it shows frame 0 and the collider is on.
                    button.SetFrame(tries > 0 ? 0 : 2);
                    collider.enabled = tries > 0;
				}
				else 
				{
					button.SetFrame(0);
                    collider.enabled = true;
                    counterBox.SetActive(false);
				}
			}
			else
			{
                button.SetFrame(0);
                collider.enabled = true;
                counterBox.SetActive(false);
			}
		}
	}
}
