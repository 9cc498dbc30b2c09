// Stand-in for HOTween (Holoville.HOTween), the tween engine, written for this project. A tween
// moves the named Vector3 fields or properties of its target (found by reflection) over game time,
// or over unscaled time with UpdateType.TimeScaleIndependentUpdate, and calls OnPlay when it starts
// and OnComplete when it ends. A hidden object, kept across scene loads and made on first use,
// advances the tweens each frame; a tween whose target is destroyed stops.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInCubic
	}

	public enum UpdateType
	{
		Update,
		TimeScaleIndependentUpdate
	}

	public delegate void TweenCallback();

	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, Vector3>> m_props = new List<KeyValuePair<string, Vector3>>();
		internal EaseType m_ease;
		internal float m_delay;
		internal UpdateType m_updateType;
		internal TweenCallback m_onPlay;
		internal TweenCallback m_onComplete;

		public TweenParms Prop(string propName, Vector3 endValue)
		{
			m_props.Add(new KeyValuePair<string, Vector3>(propName, endValue));
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			m_ease = easeType;
			return this;
		}

		public TweenParms Delay(float delay)
		{
			m_delay = delay;
			return this;
		}

		public TweenParms UpdateType(UpdateType updateType)
		{
			m_updateType = updateType;
			return this;
		}

		public TweenParms OnPlay(TweenCallback function)
		{
			m_onPlay = function;
			return this;
		}

		public TweenParms OnComplete(TweenCallback function)
		{
			m_onComplete = function;
			return this;
		}
	}

	public static class HOTween
	{
		static bool s_overwrite;

		// With allowOverwriteManager, a new tween takes over the properties that older tweens of the
		// same target were moving, and those older tweens stop.
		public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverwriteManager)
		{
			s_overwrite = allowOverwriteManager;
		}

		// Moves the properties from their values when the tween starts (after its delay) to the
		// given ones.
		public static void To(object target, float duration, TweenParms parms)
		{
			HOTweenDriver.Add(new Tween(target, duration, parms, false), s_overwrite);
		}

		// Sets the properties to the given values at once and moves them back to their present ones.
		public static void From(object target, float duration, TweenParms parms)
		{
			HOTweenDriver.Add(new Tween(target, duration, parms, true), s_overwrite);
		}
	}

	class Tween
	{
		internal readonly object m_target;
		internal readonly List<MemberInfo> m_members = new List<MemberInfo>();
		readonly float m_duration;
		readonly TweenParms m_parms;
		readonly bool m_from;
		readonly List<Vector3> m_start = new List<Vector3>();
		readonly List<Vector3> m_end = new List<Vector3>();
		float m_elapsed;
		bool m_started;

		internal Tween(object target, float duration, TweenParms parms, bool from)
		{
			m_target = target;
			m_duration = duration;
			m_parms = parms;
			m_from = from;
			foreach (KeyValuePair<string, Vector3> prop in parms.m_props)
			{
				MemberInfo member = (MemberInfo)target.GetType().GetProperty(prop.Key) ?? target.GetType().GetField(prop.Key);
				m_members.Add(member);
				m_start.Add(prop.Value);
				m_end.Add(from ? Get(member) : prop.Value);
				if (from)
				{
					Set(member, prop.Value);
				}
			}
		}

		internal bool Unscaled
		{
			get { return m_parms.m_updateType == UpdateType.TimeScaleIndependentUpdate; }
		}

		internal bool TargetDestroyed
		{
			get { return m_target is Object && (Object)m_target == null; }
		}

		// Moves on by dt seconds; true once the tween has reached its end.
		internal bool Advance(float dt)
		{
			m_elapsed += dt;
			float t = m_elapsed - m_parms.m_delay;
			if (t < 0f)
			{
				return false;
			}
			if (!m_started)
			{
				m_started = true;
				for (int i = 0; i < m_members.Count && !m_from; i++)
				{
					m_start[i] = Get(m_members[i]);
				}
				if (m_parms.m_onPlay != null)
				{
					m_parms.m_onPlay();
				}
			}
			float f = m_duration > 0f ? Mathf.Clamp01(t / m_duration) : 1f;
			float eased = m_parms.m_ease == EaseType.EaseInCubic ? f * f * f : f;
			for (int i = 0; i < m_members.Count; i++)
			{
				Set(m_members[i], Vector3.Lerp(m_start[i], m_end[i], eased));
			}
			return f >= 1f;
		}

		internal void Complete()
		{
			if (m_parms.m_onComplete != null)
			{
				m_parms.m_onComplete();
			}
		}

		Vector3 Get(MemberInfo member)
		{
			PropertyInfo p = member as PropertyInfo;
			return (Vector3)(p != null ? p.GetValue(m_target) : ((FieldInfo)member).GetValue(m_target));
		}

		void Set(MemberInfo member, Vector3 value)
		{
			PropertyInfo p = member as PropertyInfo;
			if (p != null)
			{
				p.SetValue(m_target, value);
			}
			else
			{
				((FieldInfo)member).SetValue(m_target, value);
			}
		}
	}

	// The hidden object that advances the tweens each frame.
	class HOTweenDriver : MonoBehaviour
	{
		static HOTweenDriver s_instance;
		readonly List<Tween> m_tweens = new List<Tween>();

		internal static void Add(Tween tween, bool overwrite)
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("HOTween");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<HOTweenDriver>();
			}
			if (overwrite)
			{
				s_instance.m_tweens.RemoveAll(t => t.m_target == tween.m_target && t.m_members.Exists(m => tween.m_members.Contains(m)));
			}
			s_instance.m_tweens.Add(tween);
		}

		void Update()
		{
			foreach (Tween tween in m_tweens.ToArray())
			{
				// A callback may have started a tween that took this one's place.
				if (!m_tweens.Contains(tween))
				{
					continue;
				}
				if (tween.TargetDestroyed)
				{
					m_tweens.Remove(tween);
				}
				else if (tween.Advance(tween.Unscaled ? tk2dUITime.deltaTime : Time.deltaTime))
				{
					m_tweens.Remove(tween);
					tween.Complete();
				}
			}
		}
	}
}
