/*
 * Behaviour of one coin or bolt in a stage. On trigger contact it hides itself, shows a silhouette
 * at its start spot and sends a signal: bolts and branded coins collect at once, plain coins only
 * send CoinCollected and wait for the caller to run Collect or ReturnCoin. With a magnet on, it
 * moves toward the plane once in range. ReturnCoin tweens it back to originalPos and restores
 * collision when the tween ends.
 */
using System;
using RENROREX.Signals;
using RENROREX;
using Holoville.HOTween;
using UnityEngine;

public class Collectables : MonoBehaviour, IChainListener
{
	private const float COLLECTED_ALPHA = 0.4f;
	private const float RETURN_SPEED = 30f;
	
	/// <summary>
	/// Key used to save and restore the collected state; it must be unique in the stage.
	/// </summary>
	[Range(0, 100)]
	public int coinNumber;
	public bool isBolt;
	
	private bool coinMagnet = false;
	private int coinMagnetLevel = 0;
	private GameObject silhouette;
	private Vector2 originalPos;
	private float magnet = 0;
	private bool triggered = false;
	private bool stopFollowing = false;
	private bool gamePaused = false;
	private bool magnetActivated = false;
	private GameObject brandedCoin;
	private bool m_isCollected;
	private BubbleSignal _signal;
	private FlyController plane;
	
	public bool IsCollected
	{
		get {return m_isCollected;}
		set {m_isCollected = value;}
	}
	
	private void Start()
	{	
		// Objects named as bolts are treated as bolts even if the flag was not set.
		if (name.Contains("CollectableBolt") && !isBolt)
		{
			Debug.LogWarning("MAYBE A BOLT IN LEVEL THAT IS NOT MARKED AS BOLT?");
			isBolt = true;
		}
		
		// Branded looks apply only to coins, never bolts, on a stage marked branded.
		bool isBrandedLevelCoin = StageManager.Instance && StageManager.Instance.GetStageInfo( StageManager.Instance.CurrentStage ).isBrandedLevel && !isBolt;
		string silhouettePrefabPath = isBolt ? "BoltSilhouette" : "CoinSilhouette";
		
		silhouette = Instantiate(Resources.Load(silhouettePrefabPath), transform.position, transform.rotation) as GameObject;
		silhouette.transform.parent = transform;
		silhouette.SetActive(false);
		
		_signal = new BubbleSignal( transform );
		
		plane = FindObjectOfType( typeof( FlyController ) ) as FlyController;
		
		originalPos = transform.position;
		
		if (isBrandedLevelCoin)
		{
			brandedCoin = Instantiate(Resources.Load("CustomCoin"), transform.position, transform.rotation) as GameObject;
			brandedCoin.transform.parent = transform;
			brandedCoin.renderer.enabled = true;
		}
	}
	
	private void Update()
	{
		if(gamePaused)
		{
			return;
		}
		
		if(coinMagnet)
		{
			// Range is 10 for levels 0 and 1 and 14 from level 2. The step grows each frame by
			// deltaTime * 0.2 * level, so the pull speeds up; at 30 fps with level 1 it grows by
			// about 0.0067 per frame.
			if(Vector2.Distance(transform.position, plane.transform.position ) < (coinMagnetLevel < 2 ? 10 : 14 ) && stopFollowing == false)
			{
				magnet += Time.deltaTime * 0.1f * (coinMagnetLevel * 2);
				magnetActivated = true;
				transform.position = Vector3.MoveTowards(transform.position, plane.transform.position, magnet);
			}
		}
		else if(magnetActivated && !triggered)
		{
			ResetMagnet();
		}
	}
	
	public void CoinMagnetActivate(int level)
	{
		coinMagnetLevel = level;
		CoinMagnetActivate(true);
	}
	
	public void CoinMagnetActivate(bool onOff)
	{
		// Collected coins ignore magnet changes.
		if (!IsCollected)
		{
			coinMagnet = onOff;
		}
	}
	
	private bool IsBrandedCollectable()
	{
		return brandedCoin != null;
	}
	
	private void OnTriggerEnter2D()
	{
		triggered = true;
		stopFollowing = true;
		
		magnet = 0;
		
		// Collision goes off at once so one coin cannot trigger twice.
		gameObject.collider2D.enabled = false;
		renderer.enabled = false;
		
		if(!IsBrandedCollectable())
		{
			silhouette.SetActive(true);
			silhouette.transform.position = originalPos;
			
			if(Settings.Instance() != null && Settings.Instance().SfxEnabled)
			{
				if (!isBolt)
				{
					audio.Play();
				}
				else if (silhouette.audio != null)
				{
					silhouette.audio.Play();
				}
			}
			
			if (isBolt)
			{
				Collect();
				
				_signal.Dispatch(new PowerUpCollected(this));
			}
			else
			{
				_signal.Dispatch(new CoinCollected( this, coinMagnetLevel ));
			}
		}
		else
		{
			Collect();
			
			brandedCoin.GetComponent<BrandedCollectable>().Collect();
			
			_signal.Dispatch(new BrandedCoinCollected( this, coinMagnetLevel ));
		}
	}
	
	public void ReturnCoin()
	{
		// Does nothing for a collected coin or when no plane was found.
		if (!IsCollected && plane != null)
		{
			silhouette.SetActive(false);
			
			if(!IsBrandedCollectable())
			{
				renderer.enabled = true;
			}
			else
			{
				brandedCoin.renderer.enabled = true;
			}
			
			// Collision stays off during the flight back and returns in EnableCollision.
			gameObject.collider2D.enabled = false;
			
			Vector3 start = transform.position;
			// A touched coin flies back from the plane, where it was picked up.
			if (triggered)
			{
				start = plane.transform.position;
			}
			// Duration is distance over 30 units per second, kept between 0.5 and 1.7 s: 30 units
			// gives 1 s, 90 units gives 1.7 s.
			float delta = Vector3.Distance(originalPos, start) / RETURN_SPEED;
			delta = delta < 0.5f ? 0.5f : (delta > 1.7 ? 1.7f : delta);
			
			transform.position = originalPos;
			// Sets the coin at originalPos, then tweens from start to it, ignoring Time.timeScale.
			HOTween.From(transform, delta, new TweenParms().Prop("position", start).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseInCubic).OnComplete(EnableCollision));
		}
	}
	private void EnableCollision()
	{
		collider2D.enabled = true;
	}
	
	public void Collect()
	{
		triggered = false;
		coinMagnet = false;
		// Marks the coin so Coins saves it and magnets leave it alone.
		IsCollected = true;
		gameObject.collider2D.enabled = false;
		renderer.enabled = false;
		
		if(!IsBrandedCollectable())
		{
			silhouette.SetActive(true);
			silhouette.transform.position = originalPos;
		}
		else
		{
			brandedCoin.renderer.enabled = false;
		}
	}
	
	private void ResetMagnet()
	{
		stopFollowing = true;
		magnetActivated = false;
		
		ReturnCoin();
	}
	
	public void Listen<T> ( T message )
	{
		if(message is RestartFromCheckpoint)
		{
			// Clears pickup and magnet state so the coin reacts again after a restart.
			triggered = false;
			stopFollowing = magnetActivated = false;
			magnet = 0f;
		}
		
		if(message is PlaneCrashed)
		{
			if (coinMagnet && magnetActivated)
			{
				ResetMagnet();
			}
		}
		
		if(message is MenuVisible)
		{
			MenuVisible e = message as MenuVisible;
			
			// Pause and crash menus freeze the magnet motion in Update.
			if(e.State == UIController.MenuState.Pause || e.State == UIController.MenuState.Crash)
			{
				gamePaused = true;
			}
			else
			{
				gamePaused = false;
			}
		}
	}
}
