/*
 * Keeps one object for each configured power-up type, plus a flag per type for whether that boost
 * is active, and persists across scene loads. Each message is first forwarded to every active
 * power-up's Listen and then handled here. A consume message sets a flag. An upgrade raises the
 * level and dispatches a consume message. Entering play applies or resets each power-up through
 * CheckPowerUps. Stage-ending messages clear every flag before that same check, and each check
 * ends by sending ResetPowerUps.
 */
using System.Collections.Generic;
using UnityEngine;
using RENROREX.Signals;

public class PowerUpManager : MonoBehaviour, IChainListener {
	
	public static PowerUpManager Instance
	{
		get; private set;
	}
	
	public List<PowerUpData> PowerUpDatas;

	/// <summary>
	/// Indexed by each PowerUpType's integer value and sized to the number of configured entries.
	/// </summary>
	private bool[] PowerUpEnabled;
	
	private Dictionary<PowerUpType, PowerUp> PowerUpStorage;

	public const int MAX_LEVEL = 3;
	
    private BubbleSignal _signal;
	
	
	void Awake() {
		
		Instance = this;
		DontDestroyOnLoad(gameObject);
		
        _signal = new BubbleSignal(transform);
		
		LoadPowerUps();
		
		// Allocated after loading, so every flag starts false.
		PowerUpEnabled = new bool[PowerUpDatas.Count];
	}
	
	private void LoadPowerUps() {
		
		// Types outside the three handled cases get no object; a type listed twice throws on Add.
		PowerUpStorage = new Dictionary<PowerUpType, PowerUp>( PowerUpDatas.Count );

		for ( int i = 0; i < PowerUpDatas.Count; i++ ) {
			
			PowerUpType type = PowerUpDatas[i].type;
			switch ( type ) {
			case PowerUpType.Coins: PowerUpStorage.Add( type, new CoinPowerUp() ); break;
			case PowerUpType.RubberPlane: PowerUpStorage.Add( type, new RubberPlanePowerUp() ); break;
			case PowerUpType.SlowMotion: PowerUpStorage.Add( type, new SlowMotionPowerUp() ); break;
			}
		}
		
	}
	
	private void CheckPowerUps() {
		
		for ( int i = 0; i < PowerUpEnabled.Length; i++ ) {
	
			// Flags whose index has no stored power-up are skipped.
			if ( PowerUpStorage.ContainsKey( (PowerUpType)i ) ) {
				
				PowerUp powerup = GetPowerUp( (PowerUpType)i );
				
				if ( PowerUpEnabled[i] ) {
					// An enabled rubber plane keeps its effect, so its remaining lives are not
					// refilled; every other type reapplies its effect on each check.
					if( !powerup.Enabled || i != (int)PowerUpType.RubberPlane) {
						powerup.Enabled = powerup.ApplyEffect();
					}
					powerup.ApplyVisual();					
					PowerUpStorage[(PowerUpType)i].Enabled = true;
				}
				else if ( !PowerUpEnabled[i] ) {

					// Only an enabled power-up is reset, but every inactive one has its level
					// dropped to 0.
					if ( powerup.Enabled )
						powerup.Reset();
					
					powerup.Level = 0; // Reset Level
					powerup.Enabled = false;
					
					PowerUpStorage[(PowerUpType)i] = powerup;
				}
			}
		}

		// Sent after every check so that listeners, such as the level displays, can refresh.
		_signal.Dispatch( new ResetPowerUps() );
	}
	
	public PowerUp GetPowerUp( PowerUpType t ) {
		if ( PowerUpStorage.ContainsKey( t ) ) {
			return PowerUpStorage[t];
		}
		Debug.LogWarning( "PowerUpManager GetPowerUp type not found " + t );
		return null;
	}
	
	public bool IsEnabled( PowerUpType t ) {
		int type = (int)t;
		// Out-of-range values log a warning and count as inactive.
		if ( type < PowerUpEnabled.Length && type > -1 )
			return PowerUpEnabled[(int)t];
		
		Debug.LogWarning( "PowerUpManager IsEnabled type not found " + t );
		return false;
	}
	
	private void PassSignalToPowerUps<T>( T message ) {
		// Nothing is forwarded before Awake has built the flags, or when there are fewer flags
		// than configured entries.
		if ( PowerUpEnabled == null || PowerUpEnabled.Length < PowerUpDatas.Count )
			return;
		
		for ( int i = 0; i < PowerUpEnabled.Length; i++ ) {
			
			if ( PowerUpEnabled[i] && PowerUpStorage.ContainsKey( (PowerUpType)i ) ) {
				PowerUpStorage[(PowerUpType)i].Listen( message );
			}
		}
	}
	
    public void Listen<T>(T message) {
		
		// Power-ups see each message before the manager handles it, so only those already active
		// receive it.
		PassSignalToPowerUps( message );
		
		if (message is MenuVisible) {
			MenuVisible msg = message as MenuVisible;
			if ( msg.State == UIController.MenuState.Ingame )
				CheckPowerUps();

        }
        else if (message is ConsumePowerUp) {
			ConsumePowerUp msg = message as ConsumePowerUp;
			if ( PowerUpStorage.ContainsKey( msg.Type ) ) {
				// This only sets the flag; the effect is applied when play starts, through
				// CheckPowerUps.
				PowerUpEnabled[(int)msg.Type] = true;
			}

        }
		else if (message is PowerUpUpgraded) {
			PowerUpUpgraded msg = message as PowerUpUpgraded;
			PowerUp powerup = GetPowerUp( msg.Type );
			// Upgrades past MAX_LEVEL are ignored. Example: level 2 becomes 3 and dispatches a
			// consume message, but a further upgrade at 3 does nothing.
			if ( powerup != null && powerup.Level < MAX_LEVEL ) {
				powerup.Upgrade();
				_signal.Dispatch( new ConsumePowerUp( msg.Type ) );
			}
        }
		else if (message is CheckpointBought || message is StageReset || message is NewStageLoaded || message is StageFinished) {

            // A paid checkpoint bought from its offer (landing on a free one clears nothing), a
            // stage reset, a new stage or a finished stage clears all boosts, and CheckPowerUps
            // then drops their levels to 0.
            for(int i = 0; i < PowerUpEnabled.Length; i++) {
                PowerUpEnabled[i] = false;
            }
            CheckPowerUps();
        }
	}
}
