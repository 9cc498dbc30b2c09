using UnityEngine;

namespace RENROREX
{
	/// <summary>
	/// Easing curves: each gives start at t = 0 and end at t = 1.
	/// </summary>
	public class Easing
	{
		public enum EaseType
		{
			Linear,
			EaseInQuad,
			EaseOutQuad,
			EaseInOutQuad,
			EaseInOutSine
		}

		public static EasingFunction GetEasingFunction(EaseType type)
		{
			switch (type)
			{
				case EaseType.EaseInQuad:
					return EaseInQuad;
				case EaseType.EaseOutQuad:
					return EaseOutQuad;
				case EaseType.EaseInOutQuad:
					return EaseInOutQuad;
				case EaseType.EaseInOutSine:
					return EaseInOutSine;
				case EaseType.Linear:
				default:
					return Linear;
			}
		}

		static float Linear(float start, float end, float t)
		{
			return start + (end - start) * t;
		}

		static float EaseInQuad(float start, float end, float t)
		{
			return start + (end - start) * t * t;
		}

		static float EaseOutQuad(float start, float end, float t)
		{
			return start + (end - start) * t * (2f - t);
		}

		/// <summary>
		/// Quadratic in up to t = 0.5, then quadratic out; e.g. t = 0.25 gives an eighth of the way.
		/// </summary>
		static float EaseInOutQuad(float start, float end, float t)
		{
			float f = t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			return start + (end - start) * f;
		}

		static float EaseInOutSine(float start, float end, float t)
		{
			return start + (end - start) * 0.5f * (1f - Mathf.Cos(t * Mathf.PI));
		}
	}
}
