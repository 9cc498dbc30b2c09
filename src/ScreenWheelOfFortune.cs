/*
 * Runs the treasure screen: it shows a closed box, reveals the current stage's prize on Open,
 * fades the box out, and on Okay dispatches TreasureCollected and switches to StageEnd.
 * selectedPos, taken from the stage's Treasure value, indexes SymbolSprites. openTimer counts one
 * second down in Update, and treasureOpened becomes true when it runs out, which shows Okay.
 * ShowMenu resets every piece of this state on each show.
 */
using System;
using UnityEngine;
using StageSignal = RENROREX.Signals.BubbleSignal;

public class ScreenWheelOfFortune : MenuBase {

    
    public GameObject coinPrize;
    public GameObject boltPrize;
    public GameObject catPrize;
    public NumberText coinCount;
    public NumberText boltCount;
    public GameObject openButton;
    public GameObject okButton;
    /// <summary>
    /// One entry per treasure. A prize of zero coins and zero bolts is shown as the cat prize.
    /// </summary>
    [Serializable]
    public class TreasureData
    {
        public Sprite sprite;
        public int coinPrize;
        public int boltPrize;
    }
	public TreasureData[] SymbolSprites;
    public SpriteRenderer wheelSprite;
    public TextMesh desciption;
    public GameObject openEffect;
    public ParticleSystem openEffectParticles;

    /// <summary>
    /// The box sprite read in Awake; ShowMenu puts it back each time.
    /// </summary>
    private Sprite treasureBox;
    private bool treasureOpened;
    
    private int selectedPos;

    private StageSignal _signal;
    private float openTimer;
    /// <summary>
    /// The description's colour with alpha 0, used as the fade target.
    /// </summary>
    private Color colorToFade;

    public override void Awake()
    {
        _signal = new StageSignal(this.transform);

        ourState = UIController.MenuState.WheelOfFortune;
        treasureBox = wheelSprite.sprite;
        colorToFade = desciption.color;
        colorToFade.a = 0;
        base.Awake();
    }
    public override void Update()
    {
        base.Update();
        // The timer counts down only while this screen is current and the timer is positive.
        // ShowMenu and HideMenu set it to -1 to stop it.
        if(Controller.CurrentState == UIController.MenuState.WheelOfFortune && openTimer > 0)
        {
            openTimer -= Time.deltaTime;
            // Once the second has passed, the box and description are hidden and Okay appears, so
            // the next press collects the prize.
            if(openTimer < 0)
            {
                treasureOpened = true;
                okButton.SetActive(true);
                openEffect.SetActive(false);
                desciption.renderer.enabled = false;
                wheelSprite.renderer.enabled = false;
            }
            else
            {
                // The lerp factor is 1 - openTimer, applied each frame from the current colour: at
                // 0.75 s left it is 0.25, so the fade speeds up as the timer runs down.
                desciption.color = Color.Lerp(desciption.color, colorToFade, 1 - openTimer);
                wheelSprite.color = Color.Lerp(wheelSprite.color, colorToFade, 1 - openTimer);
            }
        }
    }
	#region User Defined Methods

    /// <summary>
    /// Shows the menu screen
    /// </summary>
    public override void ShowMenu()
    {
        openTimer = -1;
        treasureOpened = false;

        // Both prizes go back to y = 1, because the two-prize case moves them to 2.4 and 0.4.
        coinPrize.transform.localPosition = new Vector3(coinPrize.transform.localPosition.x, 1, coinPrize.transform.localPosition.z);
        boltPrize.transform.localPosition = new Vector3(boltPrize.transform.localPosition.x, 1, boltPrize.transform.localPosition.z);

        desciption.renderer.enabled = true;
        desciption.color = new Color(colorToFade.r, colorToFade.g, colorToFade.b, 1);
        openButton.SetActive(true);
        okButton.SetActive(false);
        coinPrize.SetActive(false);
        boltPrize.SetActive(false);
        catPrize.SetActive(false);
        wheelSprite.sprite = treasureBox;
        wheelSprite.renderer.enabled = true;
        wheelSprite.color = new Color(colorToFade.r, colorToFade.g, colorToFade.b, 1);
        StageInfo currentStageInfo = StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage);
        // The Treasure value cast to int indexes SymbolSprites. On a branded stage, 0 is replaced
        // by 1.
        selectedPos = (int)currentStageInfo.Treasure;


        if(selectedPos == 0 && currentStageInfo.isBrandedLevel == true)
        {
        	selectedPos = 1;
        }
        else
        {
        	// When the stage is not branded or its treasure is non-zero, PowerUpsEnabled is
        	// written as 1 if the key is missing.
        	if(!HPlayerPrefs.HasKey("PowerUpsEnabled"))
        	{
        		HPlayerPrefs.SetInt("PowerUpsEnabled", 1);
        		HPlayerPrefs.Save();
        	}
        }

        Buttons.Hide();
        base.ShowMenu();
    }

    /// <summary>
    /// Hides the menu screen
    /// </summary>
    public override void HideMenu()
    {
        base.HideMenu();
        Buttons.Show();
        
        openTimer = -1;
    }
    #endregion
    
    #region Event Handling

    /// <summary>
    /// Called when a button is pressed
    /// </summary>
    /// <param name="item">The UI item that was pressed</param>
    public override bool OnItemClicked(tk2dUIItem item)
    {
        // Only Okay and Open are handled here; any other item returns false.
        if (item.name != "buttonOkay" && item.name != "buttonOpen")
            return false;

        TreasureData treasureData = SymbolSprites[selectedPos];
        
        // Once the box is open, a press collects the prize. If the timer is not running, a press
        // opens the box. During the countdown, a press does nothing and returns true.
        if(treasureOpened)
        {
            _signal.Dispatch(new TreasureCollected(treasureData.coinPrize, treasureData.boltPrize));

            // Branded stages also dispatch BrandedBonusCollected.
            if(StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage).isBrandedLevel == true)
            {
                _signal.Dispatch(new BrandedBonusCollected());
            }
            
            UIController.Instance.SwitchState(UIController.MenuState.StageEnd);
        }
        else if(openTimer <= 0)
        {
	        // Both prizes zero shows the cat. Its sound plays only if Settings exists with sfx on,
	        // and CatCollected is stored as 1.
	        if(treasureData.coinPrize == 0 && treasureData.boltPrize == 0)
			{
				catPrize.SetActive(true);
				if(Settings.Instance() != null)
				{
					if(Settings.Instance().SfxEnabled) {
						catPrize.audio.Play();
					}
				}
                HPlayerPrefs.SetInt("CatCollected", 1);
                HPlayerPrefs.Save();
			}
			else
			{
				coinCount.SetValue(treasureData.coinPrize);
				boltCount.SetValue(treasureData.boltPrize);
				// Both prizes are stacked at y 2.4 and 0.4. A single prize stays at y 1.
				if(treasureData.coinPrize > 0 && treasureData.boltPrize > 0)
				{
					coinPrize.SetActive(true);
					boltPrize.SetActive(true);
	                coinPrize.transform.localPosition = new Vector3(coinPrize.transform.localPosition.x, 2.4f, coinPrize.transform.localPosition.z);
	                boltPrize.transform.localPosition = new Vector3(boltPrize.transform.localPosition.x, 0.4f, boltPrize.transform.localPosition.z);
	            }
	            else if(treasureData.boltPrize > 0)
	            {
	                boltPrize.SetActive(true);
	            }
	            else if(treasureData.coinPrize > 0)
	            {
	                coinPrize.SetActive(true);
	            }
			}

            // Starts the one-second countdown, restarts the effect animation from time 0 and hides
            // Open so it cannot be pressed twice.
            openTimer = 1;
            openEffect.SetActive(true);
            openEffect.GetComponent<Animator>().enabled = true;
            openEffect.GetComponent<Animator>().Play(0, -1, 0);
            openEffectParticles.Play();
            openButton.SetActive(false);
        }
        return true;
    }
	#endregion
}
