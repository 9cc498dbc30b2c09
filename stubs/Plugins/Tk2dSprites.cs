// Stand-in for 2D Toolkit's sprites and sprite animation (tk2dSprite, tk2dSlicedSprite,
// tk2dClippedSprite, tk2dSpriteCollection, tk2dSpriteCollectionData, tk2dSpriteAnimation,
// tk2dSpriteAnimator, tk2dUISpriteAnimator), written for this project. There is no art, so:
// - a sprite collection names its sprites on first use: a name gets the next free id;
// - an animation library makes a clip on first use of its name (or id); every clip has 16 frames
//   (enough for the digits 0-9 and the 15 frames of the star animations), runs at 30 frames a
//   second and plays once: after half a second it stops on its last frame, so Playing turns false
//   by itself.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dSprite : MonoBehaviour
{
	[SerializeField]
	int m_spriteId;
	[SerializeField]
	bool m_flipX;
	tk2dSpriteCollectionData m_collection = new tk2dSpriteCollectionData();

	public int spriteId
	{
		get { return m_spriteId; }
	}

	public bool FlipX
	{
		get { return m_flipX; }
		set { m_flipX = value; }
	}

	public void SetSprite(int newSpriteId)
	{
		m_spriteId = newSpriteId;
	}

	public void SetSprite(string spriteName)
	{
		m_spriteId = m_collection.GetSpriteIdByName(spriteName);
	}
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dSlicedSprite : MonoBehaviour
{
}

// A sprite drawn only inside ClipRect, in fractions of the sprite (0..1 on each side).
[RequireComponent(typeof(MeshRenderer))]
public class tk2dClippedSprite : MonoBehaviour
{
	[SerializeField]
	Rect m_clipRect = new Rect(0f, 0f, 1f, 1f);

	public Rect ClipRect
	{
		get { return m_clipRect; }
		set { m_clipRect = value; }
	}
}

// The editor's collection object; the game reads the built collection from it.
public class tk2dSpriteCollection : MonoBehaviour
{
	public tk2dSpriteCollectionData spriteCollection = new tk2dSpriteCollectionData();
}

public class tk2dSpriteCollectionData
{
	readonly List<string> m_names = new List<string>();

	public int GetSpriteIdByName(string name)
	{
		int id = m_names.IndexOf(name);
		if (id < 0)
		{
			id = m_names.Count;
			m_names.Add(name);
		}
		return id;
	}
}

public class tk2dSpriteAnimationClip
{
	public string name;
	// The sprite id that each frame shows.
	public int[] frames;
}

// An animation library: its clips by id, made on first use.
public class tk2dSpriteAnimation
{
	internal const int ClipFrames = 16;
	internal const float ClipFps = 30f;

	readonly List<tk2dSpriteAnimationClip> m_clips = new List<tk2dSpriteAnimationClip>();

	internal tk2dSpriteAnimationClip GetClipById(int id)
	{
		while (m_clips.Count <= id)
		{
			AddClip("Clip" + m_clips.Count);
		}
		return m_clips[id];
	}

	internal tk2dSpriteAnimationClip GetClipByName(string name)
	{
		foreach (tk2dSpriteAnimationClip clip in m_clips)
		{
			if (clip.name == name)
			{
				return clip;
			}
		}
		return AddClip(name);
	}

	tk2dSpriteAnimationClip AddClip(string name)
	{
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
		clip.name = name;
		clip.frames = new int[ClipFrames];
		for (int i = 0; i < ClipFrames; i++)
		{
			clip.frames[i] = i;
		}
		m_clips.Add(clip);
		return clip;
	}
}

// Plays clips of its library on game time (Time.deltaTime), advancing each LateUpdate. Its frames
// are drawn by the renderer on its object.
[RequireComponent(typeof(MeshRenderer))]
public class tk2dSpriteAnimator : MonoBehaviour
{
	[SerializeField]
	tk2dSpriteAnimation m_library;
	public int DefaultClipId;
	public bool playAutomatically;

	tk2dSpriteAnimationClip m_currentClip;
	int m_currentFrame;
	float m_clipTime;
	bool m_playing;

	public tk2dSpriteAnimation Library
	{
		get
		{
			if (m_library == null)
			{
				m_library = new tk2dSpriteAnimation();
			}
			return m_library;
		}
		set { m_library = value; }
	}

	public tk2dSpriteAnimationClip CurrentClip
	{
		get { return m_currentClip; }
	}

	public int CurrentFrame
	{
		get { return m_currentFrame; }
	}

	public bool Playing
	{
		get { return m_playing; }
	}

	// The frame time the animator runs on.
	protected virtual float DeltaTime
	{
		get { return Time.deltaTime; }
	}

	void Start()
	{
		if (playAutomatically)
		{
			Play();
		}
	}

	void LateUpdate()
	{
		UpdateAnimation(DeltaTime);
	}

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return Library.GetClipByName(name);
	}

	// Plays the default clip from its first frame.
	public void Play()
	{
		Play(Library.GetClipById(DefaultClipId));
	}

	public void Play(string name)
	{
		Play(Library.GetClipByName(name));
	}

	void Play(tk2dSpriteAnimationClip clip)
	{
		m_currentClip = clip;
		m_currentFrame = 0;
		m_clipTime = 0f;
		m_playing = true;
	}

	// Stops on the frame shown.
	public void Stop()
	{
		m_playing = false;
	}

	// Shows a frame of the current clip (the default clip when none has been played) and goes on
	// playing from there if it was playing.
	public void SetFrame(int currFrame)
	{
		if (m_currentClip == null)
		{
			m_currentClip = Library.GetClipById(DefaultClipId);
		}
		m_currentFrame = currFrame;
		m_clipTime = currFrame / tk2dSpriteAnimation.ClipFps;
	}

	public void UpdateAnimation(float deltaTime)
	{
		if (!m_playing)
		{
			return;
		}
		m_clipTime += deltaTime;
		m_currentFrame = (int)(m_clipTime * tk2dSpriteAnimation.ClipFps);
		if (m_currentFrame >= m_currentClip.frames.Length - 1)
		{
			m_currentFrame = m_currentClip.frames.Length - 1;
			m_playing = false;
		}
	}
}

// An animator that runs on unscaled time (tk2dUITime), so it plays while the game is paused.
public class tk2dUISpriteAnimator : tk2dSpriteAnimator
{
	protected override float DeltaTime
	{
		get { return tk2dUITime.deltaTime; }
	}
}
