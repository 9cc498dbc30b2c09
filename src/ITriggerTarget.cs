/// <summary>
/// An element that StartTrigger and EndTrigger switch on and off.
/// </summary>
public interface ITriggerTarget
{
	void TriggerActivate();
	void TriggerDeactivate();
}
