/*
 * On each MenuVisible, enables or disables this object's collider and the item renderer together.
 */
using UnityEngine;
using RENROREX.Signals;

public class PowerUpButton : MonoBehaviour, IChainListener  {
	public Renderer item;
	public IngameShop m_ingameShop;
	
	public void Listen<T>(T message) {
		if(message is MenuVisible)
		{
			MenuVisible m = message as MenuVisible;
			if (m.State==UIController.MenuState.Crash || m.State==UIController.MenuState.Pause)
			{
				// On the crash and pause menus, challenge stages hide the button whatever the
				// checks below would give.
				if(StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage).LevelType == StageType.Challenge)
				{
					collider.enabled = false;
					item.enabled = false;
					return;
				}
			}
			
			// The PowerUpsEnabled key only has to exist; its stored value is never read.
			if (!HPlayerPrefs.HasKey("PowerUpsEnabled") || (m_ingameShop != null && m_ingameShop.isVisible()))
			{
				collider.enabled = false;
				item.enabled = false;
			}else
			{
				collider.enabled = true;
				item.enabled = true;

			}
		}
	}
}
