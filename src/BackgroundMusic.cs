using UnityEngine;
using RENROREX.Signals;

/// <summary>
/// The music behind the game, on the ROOT object. Each music is a clip Resources/Music/{Music}. It
/// plays only while music is on in the settings and follows their changes; menus pause it, and ads
/// mute it.
/// </summary>
public class BackgroundMusic : MonoBehaviour, IChainListener
{
	public enum Music
	{
		Tutorial,
		Theme,
		Winter,
		Future,
		Egypt,
		Boss,
		Challenge,
		Credits
	}

	public static BackgroundMusic Instance { get; private set; }

	/// <summary>
	/// Slow motion lowers its pitch.
	/// </summary>
	public AudioSource bgMusicSource;

	/// <summary>
	/// True from Play until Stop or MenuPause: the music then plays whenever music is on.
	/// </summary>
	private bool m_playing;

	public AudioClip BgMusicClip
	{
		get { return bgMusicSource.clip; }
	}

	void Awake()
	{
		Instance = this;
		bgMusicSource.loop = true;
	}

	public void SetMusic(Music music)
	{
		SetMusic(Resources.Load<AudioClip>("Music/" + music));
	}

	/// <summary>
	/// A new clip starts from its beginning if the music was playing; the clip already set goes on
	/// undisturbed.
	/// </summary>
	public void SetMusic(AudioClip clip)
	{
		if (bgMusicSource.clip == clip)
		{
			return;
		}
		bgMusicSource.Stop();
		bgMusicSource.clip = clip;
		if (m_playing)
		{
			Play();
		}
	}

	public void Play()
	{
		m_playing = true;
		if (Settings.Instance().MusicEnabled && !bgMusicSource.isPlaying)
		{
			bgMusicSource.Play();
		}
	}

	public void Stop()
	{
		m_playing = false;
		bgMusicSource.Stop();
	}

	public void MenuPause()
	{
		m_playing = false;
		bgMusicSource.Pause();
	}

	public void RewardMute()
	{
		bgMusicSource.volume = 0f;
	}

	public void RewardUnmute()
	{
		bgMusicSource.volume = 1f;
	}

	public void Listen<T>(T message)
	{
		if (message is SettingsChanged)
		{
			if (!Settings.Instance().MusicEnabled)
			{
				bgMusicSource.Stop();
			}
			else if (m_playing)
			{
				Play();
			}
		}
	}
}
