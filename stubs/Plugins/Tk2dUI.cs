// Stand-in for 2D Toolkit's UI (tk2dUIItem, tk2dUISoundItem, tk2dUIManager, tk2dUIAudioManager,
// tk2dUITime, tk2dUILayoutItem, tk2dUIScrollableArea), written for this project. Nothing is drawn:
// a touch is SimulateClick, which the UI manager calls in its Update for the touches the host gives
// it; the scroll area keeps its lengths and moves its content container.
using System;
using System.Collections.Generic;
using UnityEngine;

// A touchable item: a touch sends its Down, Up, Click and Release messages, in that order and with
// the item as argument, to sendMessageTarget. Its touch area is a 3D Collider on its object, added
// by whoever builds the scene. When the press brought up something that covers the item (stillOver
// answers false), the touch has left it: as in tk2d, Up and Release are sent but no Click.
public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnUpMethodName = "";
	public string SendMessageOnClickMethodName = "";
	public string SendMessageOnReleaseMethodName = "";

	public void SimulateClick(Func<bool> stillOver)
	{
		Send(SendMessageOnDownMethodName);
		bool over = stillOver == null || stillOver();
		Send(SendMessageOnUpMethodName);
		if (over)
		{
			Send(SendMessageOnClickMethodName);
		}
		Send(SendMessageOnReleaseMethodName);
	}

	void Send(string methodName)
	{
		if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
		{
			sendMessageTarget.SendMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
		}
	}
}

// The sound an item makes when touched.
public class tk2dUISoundItem : MonoBehaviour
{
	public AudioClip clickButtonSound;
}

// Delivers the touches given to it in its Update, as the frame's input reaches the items, so the
// scripts see a touch within a frame and what it starts in the frames after.
public class tk2dUIManager : MonoBehaviour
{
	public static tk2dUIManager Instance { get; private set; }

	readonly List<KeyValuePair<tk2dUIItem, Func<bool>>> m_touches = new List<KeyValuePair<tk2dUIItem, Func<bool>>>();

	void Awake()
	{
		Instance = this;
	}

	// A touch of the item in the next Update; stillOver as in SimulateClick.
	public void Touch(tk2dUIItem item, Func<bool> stillOver)
	{
		m_touches.Add(new KeyValuePair<tk2dUIItem, Func<bool>>(item, stillOver));
	}

	void Update()
	{
		KeyValuePair<tk2dUIItem, Func<bool>>[] touches = m_touches.ToArray();
		m_touches.Clear();
		foreach (KeyValuePair<tk2dUIItem, Func<bool>> touch in touches)
		{
			touch.Key.SimulateClick(touch.Value);
		}
	}
}

// Plays the UI's sounds through an audio source on its object.
public class tk2dUIAudioManager : MonoBehaviour
{
	// The object gets an audio source on first use when it has none.
	public new AudioSource audio
	{
		get
		{
			AudioSource source = base.audio;
			return source != null ? source : gameObject.AddComponent<AudioSource>();
		}
	}

	public void Play(AudioClip clip)
	{
		audio.PlayOneShot(clip);
	}
}

// Unscaled frame time, for UI that keeps moving while Time.timeScale is 0: the engine's
// realtimeSinceStartup gained since the previous frame.
public static class tk2dUITime
{
	static int s_frame;
	static float s_realtime;
	static float s_deltaTime;

	public static float deltaTime
	{
		get
		{
			if (Time.frameCount < s_frame)
			{
				// The engine started a new run.
				s_frame = 0;
				s_realtime = 0f;
				s_deltaTime = 0f;
			}
			if (Time.frameCount != s_frame)
			{
				// Frames are of equal length, so the time since the last frame asked for is shared out.
				s_deltaTime = (Time.realtimeSinceStartup - s_realtime) / (Time.frameCount - s_frame);
				s_frame = Time.frameCount;
				s_realtime = Time.realtimeSinceStartup;
			}
			return s_deltaTime;
		}
	}
}

// Where an item sits in a layout; the layouts are laid out in the scene, so it holds nothing here.
[Serializable]
public class tk2dUILayoutItem
{
}

// A vertical scroll area. The scene gives it its content container, which moves up by the scrolled
// part of the content that does not fit in the visible area.
public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public bool allowSwipeScrolling = true;
	[SerializeField]
	float m_contentLength = 1f;
	[SerializeField]
	float m_visibleAreaLength = 1f;

	public float ContentLength
	{
		get { return m_contentLength; }
		set { m_contentLength = value; }
	}

	public float VisibleAreaLength
	{
		get { return m_visibleAreaLength; }
		set { m_visibleAreaLength = value; }
	}

	// The height of the renderers under the content container, from the lowest edge to the highest.
	public float MeasureContentLength()
	{
		Renderer[] renderers = contentContainer.GetComponentsInChildren<Renderer>(true);
		if (renderers.Length == 0)
		{
			return 0f;
		}
		float min = float.MaxValue;
		float max = float.MinValue;
		foreach (Renderer r in renderers)
		{
			min = Mathf.Min(min, r.bounds.min.y);
			max = Mathf.Max(max, r.bounds.max.y);
		}
		return max - min;
	}

	// Scrolls to a fraction (0 top, 1 bottom) of the scrollable length, without telling listeners.
	public void SetScrollPercentWithoutEvent(float percent)
	{
		Vector3 p = contentContainer.transform.localPosition;
		p.y = Mathf.Clamp01(percent) * (m_contentLength - m_visibleAreaLength);
		contentContainer.transform.localPosition = p;
	}
}
