namespace RENROREX
{
	/// <summary>
	/// The easing curve: start at t = 0, end at t = 1.
	/// </summary>
	public class Easing
	{
		public enum EaseType
		{
			Linear
		}

		public static EasingFunction GetEasingFunction(EaseType type)
		{
			return Linear;
		}

		static float Linear(float start, float end, float t)
		{
			return start + (end - start) * t;
		}
	}
}
