/*
 * Slows the game while enabled. ApplyEffect lowers the time scale to slowScale, pitches the
 * background music down and switches off every slow-down zone. From level 2 it also shows a
 * science HUD, and from level 3 it gives the plane a smaller collider and more angular drag.
 * ApplyVisual shows an overlay, reusing the one named ZONE_NAME or creating it, and shrinks the
 * plane model from level 3. Reset restores time, pitch, zones, collider, drag and model size.
 */
using UnityEngine;

public class SlowMotionPowerUp : PowerUp {
	
	public static float slowScale = .6f;	
	public const string ZONE_NAME = "SlowMotionPowerUpZone";
	private AudioSource rootAudio;
	private Vector3 normalSize = new Vector3(.93f, .93f, .93f);
	private Vector3 visualSize = new Vector3(.6f, .6f, .6f);
	private GameObject HUD;
	public SlowMotionPowerUp() : base(){
		// The HUD is created once per power-up, attached under ROOT's MainCamera at local z 10,
		// and kept hidden until it is needed.
		HUD = Object.Instantiate(Resources.Load("ScienceMode")) as GameObject;
		HUD.transform.parent = GameObject.Find("ROOT").transform.FindChild("MainCamera").transform;
		HUD.transform.localPosition = new Vector3(0, 0, 10);
		HUD.SetActive(false);
	}
	
	public override void Reset() {

		if ( GameObject.Find( ZONE_NAME ) != null )
			GameObject.Find( ZONE_NAME ).GetComponent<SlowMotionOverlay>().DeActivate();

        cPlane.transform.FindChild("airplanerotate").localScale = normalSize;
        cPlane.GetComponent<BoxCollider2D>().size = new Vector2(1.42f, 0.53f);
        cPlane.GetComponent<Rigidbody2D>().angularDrag = 4f;
        // The time scale goes back to 1. The fixed step is set to 0.0333 only under the slower
        // frame rate setting, and is otherwise left as it is.
        Time.timeScale = 1;
        if (UIController.slowerFrameRate)
        {
            Time.fixedDeltaTime = 0.03333333f;
        }
		if(rootAudio != null)
			rootAudio.pitch = 1;
		
		ZoneHandler(true);

        // An overlay that still has the default clone name is also deactivated.
        if (GameObject.Find("SlowMotion(Clone)") != null)
        {
            GameObject.Find("SlowMotion(Clone)").GetComponent<SlowMotionOverlay>().DeActivate();
        }

        HUD.SetActive(false);

    }
	
	public override void ApplyFixedUpdate( FlyController controller ) {
		
	}
	
	public override void ApplyUpdate() {

	}
	
	public override bool ApplyEffect() {
        if (GameObject.Find("ROOT") != null)
        {
		    // The music source is looked up only when ROOT exists; if no source is found, the
		    // pitch changes are skipped.
		    rootAudio = GameObject.Find("ROOT").GetComponent<BackgroundMusic>().bgMusicSource;
        }
		ZoneHandler( false );
		// Example: with slowScale at 0.6, game time and music pitch both run at 60 percent.
		Time.timeScale = slowScale;
		Time.fixedDeltaTime = 0.02f;
		if(rootAudio != null)
			rootAudio.pitch = slowScale;	
		
		if(Level > 1)
		HUD.SetActive(true);
		
		if(Level > 2) {
			cPlane.GetComponent<BoxCollider2D>().size = new Vector2(1f, .4f);
			cPlane.GetComponent<Rigidbody2D>().angularDrag = 5.5f;
		}
		
        return true;
	}
	
	public override void ApplyVisual() {
		
		if ( GameObject.Find( ZONE_NAME ) != null ) {
			GameObject.Find( ZONE_NAME ).GetComponent<SlowMotionOverlay>().Activate();
		} else {
			GameObject overlay = Object.Instantiate( Resources.Load( "SlowMotion" ) ) as GameObject;
			overlay.name = ZONE_NAME;
			overlay.GetComponent<SlowMotionOverlay>().Activate();
		}
		
		if(Level > 2 ) {
			cPlane.transform.FindChild("airplanerotate").localScale = visualSize;
		}
		
	}
	
	private void ZoneHandler(bool onOff)
	{
		// Every SlowDownZone in the scene is switched; the zones are off while the effect runs and
		// back on after Reset.
		SlowDownZone[] zones = Object.FindObjectsOfType(typeof(SlowDownZone)) as SlowDownZone[];
		
		foreach(var n in zones) {
			n.zoneEnabled = onOff;
		}
	}
	
	public override void Listen<T>(T message)
	{
        // A disabled power-up ignores messages; while it is enabled, the HUD shows only in play
        // and only from level 2.
        if (!Enabled)
            return;
			
		if(message is MenuVisible) {
			MenuVisible msg = message as MenuVisible;
			if(msg.State == UIController.MenuState.Ingame && Level > 1)
			{
				HUD.SetActive(true);
			}
			else
				HUD.SetActive(false);
		}
	}
}
