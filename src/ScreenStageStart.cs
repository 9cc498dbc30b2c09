/// <summary>
/// Start screen of a normal stage: the boss stage's screen, registered under its own state.
/// </summary>
public class ScreenStageStart : ScreenStageStartBoss
{
	public override void Awake()
	{
		ourState = UIController.MenuState.StageStart;
		base.Awake();
	}
}
