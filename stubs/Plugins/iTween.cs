// Stand-in for iTween, written for this project: MoveTo moves an object's position over game time
// (once, or back and forth for ever with loopType "pingPong"); ShakePosition shakes it by up to the
// given amounts, less and less, and puts it back where it started. A hidden object, kept across
// scene loads and made on first use, advances the tweens each frame; a tween whose object is
// destroyed stops.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	public enum EaseType
	{
		linear,
		easeInOutQuad
	}

	// The arguments as name, value pairs.
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	// Arguments: "position", "time", "easeType" (an EaseType or its name), "loopType" ("once" or
	// "pingPong").
	public static void MoveTo(GameObject target, Hashtable args)
	{
		object ease = args["easeType"];
		Move move = new Move();
		move.m_target = target.transform;
		move.m_start = target.transform.position;
		move.m_end = (Vector3)args["position"];
		move.m_time = Float(args, "time");
		move.m_ease = ease is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)ease) : ease != null ? (EaseType)ease : EaseType.linear;
		move.m_pingPong = (string)args["loopType"] == "pingPong";
		iTweenDriver.Add(move);
	}

	// Arguments: "x", "y", "z" (the largest offsets) and "time".
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Shake shake = new Shake();
		shake.m_target = target.transform;
		shake.m_start = target.transform.position;
		shake.m_amount = new Vector3(Float(args, "x"), Float(args, "y"), Float(args, "z"));
		shake.m_time = Float(args, "time");
		iTweenDriver.Add(shake);
	}

	static float Float(Hashtable args, string key)
	{
		return args[key] == null ? 0f : Convert.ToSingle(args[key]);
	}

	internal abstract class Tween
	{
		internal Transform m_target;
		internal Vector3 m_start;
		internal float m_time;
		protected float m_elapsed;

		// Moves on by dt seconds; true once the tween has ended.
		internal abstract bool Advance(float dt);
	}

	class Move : Tween
	{
		internal Vector3 m_end;
		internal EaseType m_ease;
		internal bool m_pingPong;

		internal override bool Advance(float dt)
		{
			m_elapsed += dt;
			float t = m_time > 0f ? m_elapsed / m_time : 1f;
			bool done = t >= 1f && !m_pingPong;
			if (m_pingPong)
			{
				// 0 to 1 on the way there, 1 to 2 on the way back.
				t %= 2f;
				t = t > 1f ? 2f - t : t;
			}
			t = Mathf.Clamp01(t);
			if (m_ease == EaseType.easeInOutQuad)
			{
				t = t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			}
			m_target.position = Vector3.Lerp(m_start, m_end, t);
			return done;
		}
	}

	class Shake : Tween
	{
		static readonly System.Random s_random = new System.Random(0);
		internal Vector3 m_amount;

		internal override bool Advance(float dt)
		{
			m_elapsed += dt;
			if (m_elapsed >= m_time)
			{
				m_target.position = m_start;
				return true;
			}
			float left = 1f - m_elapsed / m_time;
			m_target.position = m_start + new Vector3(Offset(m_amount.x), Offset(m_amount.y), Offset(m_amount.z)) * left;
			return false;
		}

		static float Offset(float amount)
		{
			return amount * (float)(s_random.NextDouble() * 2.0 - 1.0);
		}
	}

	// The hidden object that advances the tweens each frame.
	class iTweenDriver : MonoBehaviour
	{
		static iTweenDriver s_instance;
		readonly List<Tween> m_tweens = new List<Tween>();

		internal static void Add(Tween tween)
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("iTween");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<iTweenDriver>();
			}
			s_instance.m_tweens.Add(tween);
		}

		void Update()
		{
			foreach (Tween tween in m_tweens.ToArray())
			{
				if (tween.m_target == null || tween.Advance(Time.deltaTime))
				{
					m_tweens.Remove(tween);
				}
			}
		}
	}
}
