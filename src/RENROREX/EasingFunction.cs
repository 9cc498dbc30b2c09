namespace RENROREX
{
	/// <summary>
	/// Eased value between start and end at t, where t runs from 0 to 1.
	/// </summary>
	public delegate float EasingFunction(float start, float end, float t);
}
