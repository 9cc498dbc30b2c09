/*
 * Runs the credits screen: scrolling text and ground, a fade-in from black, and a plane that
 * crosses the screen at random intervals. Awake loads the credits text asset and builds a
 * three-state machine for the plane. ShowMenu restarts that machine, resets the timers and swaps
 * in the credits music, which HideMenu restores. All timing uses differences of
 * Time.realtimeSinceStartup held in prevTime. Update does nothing until ShowMenu sets isactive.
 */
using UnityEngine;

public class ScreenCredits : MenuBase
{
	public float scrollSpeed;
	public float textScrollSpeed;

	public float scrollStartPos = 150f;
	public float scrollEndPos = -142f;
	public float textScrollStartpos = -170f;
	public float textScrollEndPos = 170f;
	
	public float textScrollPos;
	public float scrollPos;

	public GameObject groundPlane;
	public GameObject plane;

	public GameObject creditsTextParent;
	public TextMesh creditsText;
	public TextMesh creditsTextShadow;
	
	public GameObject fadeQuad;

	float prevTime;
	Vector3 originalPos;
	float fadeTimer;
	AudioClip clip;
	
	float planeTime;
	float delayTime;
	FSM fsm = new FSM();
	float screenHeight;
	float planeHeight;
	public Vector3 planeLeft;
	public Vector3 planeRight;
	
	public float planeSpeed;
	
	bool prevLR;
	
	FSM.State delayState;

	bool isactive;

	AudioClip previousMusic;

	public override void Awake()
	{
		ourState = UIController.MenuState.Credits;
		
		base.Awake();
		
		prevTime = Time.realtimeSinceStartup;
		scrollPos = 0;
		string credits = Resources.Load<TextAsset>("credits").text;
		
		credits = credits.Replace("{version}", BundleVersion.GetVersion());
		fadeQuad = GameObject.Find("FadeQuad");
		
		// The main text turns bare color tags into a fixed color value, while the shadow copy has
		// all color tags stripped so it keeps its own color.
		creditsText.text = credits.Replace("<color>", "<color=\"#FF3399\">");
		creditsTextShadow.text = credits.Replace("<color>", string.Empty).Replace("</color>", string.Empty);
		
		CreateFSM();
		isactive = false;
		fsm.Start(delayState, gameObject);
	}

	void CreateFSM ()
	{
		//Right to left flight state
		FSM.State rl = fsm.NewState("rl");        
		//Left to right flight state
		FSM.State lr = fsm.NewState("lr");        
		//Wait state
		FSM.State delay = fsm.NewState("delay");
        
        // In a right-to-left flight the height falls between -1 and -6 and the sprite is flipped,
        // and setting prevLR to false makes the next wait pick left-to-right.
        rl.onEnter = delegate(FSM.State s) {
			
            planeTime = 0.0f;
            planeHeight = -1.0f + Random.value * -5.0f;  
                      
            plane.GetComponent<tk2dSprite>().FlipX = true;
            prevLR = false;
        };
        
        rl.onUpdate = delegate(FSM.State s) {
            UpdatePlane(true);
        };
        
        rl.AddTransition(new FSM.Transition() {
            to = delay,
            condition = delegate(FSM.State f, FSM.State t) { return planeTime > 1.0f; }
        });
        
        lr.onEnter = delegate(FSM.State s) {
            planeTime = 0.0f;
            // Left-to-right flights range lower, from -1 down to -11.
            planeHeight = -1.0f + Random.value * -10.0f;
			
            plane.GetComponent<tk2dSprite>().FlipX = false;
            
            prevLR = true;
        };
        
        lr.onUpdate = delegate(FSM.State s) {
            UpdatePlane(false);
        };
        
        lr.AddTransition(new FSM.Transition() {
            to = delay,
            condition = delegate(FSM.State f, FSM.State t) { return planeTime > 1.0f; }
        });		
		
		// Each wait parks the plane at planeLeft and lasts 2 to 7 real seconds. The two
		// transitions alternate direction by prevLR, and since prevLR starts false, the first
		// flight goes left to right.
		delay.onEnter = delegate(FSM.State s) { 
			
			plane.transform.localPosition = planeLeft;
			
			delayTime = Time.realtimeSinceStartup + 2f + Random.value * 5.0f;
		};
		
		delay.AddTransition(new FSM.Transition() {
			to = lr,
			condition = delegate(FSM.State f, FSM.State t) { return prevLR == false && Time.realtimeSinceStartup > delayTime;}
		});
		
		delay.AddTransition(new FSM.Transition() {
			to = rl,
			condition = delegate(FSM.State f, FSM.State t) { return prevLR == true && Time.realtimeSinceStartup > delayTime;}
		});
		
		
		delayState = delay;
		
	}
    
    void OnApplicationPause(bool pausing){
        // Resetting the time on resume keeps the paused span out of the next frame's delta.
        if (!pausing)
            prevTime = Time.realtimeSinceStartup;
    }
	
	void UpdatePlane(bool reverse)
	{
		float time = Time.realtimeSinceStartup;
		// prevTime still holds the last frame's value here, because Update runs the state machine
		// before storing the new time, so this delta matches the scroll delta.
		float delta = time - prevTime;

		
		Vector3 from = reverse ? planeRight : planeLeft;
		Vector3 to = reverse ? planeLeft : planeRight;
		
		// A flight ends once planeTime passes 1, so with a planeSpeed of 0.5 a crossing takes
		// about two seconds.
		planeTime += delta * planeSpeed;
		
		Vector3 lerp = Vector3.Lerp(from, to, planeTime);
		
		// The height comes from the random planeHeight, not from the lerp between the endpoints.
		lerp.y = planeHeight;
		
		plane.transform.localPosition = lerp;
		
	}

	public override void Update()
	{
		if (!isactive)
			return;
		
		base.Update();
		
		fsm.Update();

		float time = Time.realtimeSinceStartup;
		float delta = time - prevTime;

		prevTime = time;

		// Alpha falls from 1 to 0 over four seconds, at 0.25 per second, and stays clamped at 0
		// afterwards.
		fadeTimer += delta * 0.25f;
		Color c = Color.black;
		c.a = Mathf.Clamp01(1.0f - fadeTimer);
		fadeQuad.renderer.material.SetColor("_TintColor", c);
		
		var scrollDistance = scrollEndPos - scrollStartPos;
		
			// Both positions wrap with % 1, so each layer loops; with default values a scrollPos
			// of 0.5 puts the ground at 150 + (-292 × 0.5) = 4.
			scrollPos = (scrollPos + scrollSpeed * delta) % 1.0f;
			textScrollPos = (textScrollPos + textScrollSpeed * delta) % 1.0f;
		
			Vector3 lerp = Vector3.zero;
		
			lerp.y = scrollStartPos + scrollDistance * scrollPos;			
			groundPlane.transform.localPosition = lerp;
			lerp = Vector3.zero;
			lerp.y = textScrollStartpos + (textScrollEndPos - textScrollStartpos) * textScrollPos;
			lerp.z = -3.0f;
			creditsTextParent.transform.localPosition = lerp;
	}

	public override void ShowMenu()
	{
		
		plane.transform.position = planeLeft;
		fsm.Start(delayState, gameObject);
		
		base.ShowMenu();

		prevTime = Time.realtimeSinceStartup;
		scrollPos = 0;
		textScrollPos = 0;
		fadeTimer = 0;
		
		// The current clip is saved so HideMenu can restore it.
		previousMusic = BackgroundMusic.Instance.BgMusicClip;
		BackgroundMusic.Instance.SetMusic(BackgroundMusic.Music.Credits);
		BackgroundMusic.Instance.Play();

		isactive = true;
	}

	public override void HideMenu()
	{
		isactive = false;
		base.HideMenu();

		BackgroundMusic.Instance.Stop();
		BackgroundMusic.Instance.SetMusic(previousMusic);
        BackgroundMusic.Instance.MenuPause();
	}

	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		switch(menuItem.name)
		{
		case "buttonClose":
			UIController.Instance.PopState();
			return true;
		}
		
		return false;
	}
}
