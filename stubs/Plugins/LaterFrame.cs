// A helper of the plugin and SDK stand-ins, written for this project (it stands in for the network
// round trip of the services): an answer is run on a later frame, from the Update of a hidden object
// that is kept across scene loads and made on first use.
using System;
using System.Collections.Generic;
using UnityEngine;

class LaterFrame : MonoBehaviour
{
	static LaterFrame s_instance;
	readonly List<KeyValuePair<int, Action>> m_pending = new List<KeyValuePair<int, Action>>();

	internal static void Run(Action answer)
	{
		if (s_instance == null)
		{
			GameObject go = new GameObject("LaterFrame");
			DontDestroyOnLoad(go);
			s_instance = go.AddComponent<LaterFrame>();
		}
		s_instance.m_pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
	}

	void Update()
	{
		foreach (KeyValuePair<int, Action> entry in m_pending.ToArray())
		{
			if (entry.Key < Time.frameCount)
			{
				m_pending.Remove(entry);
				entry.Value();
			}
		}
	}
}
