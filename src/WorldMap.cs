/*
 * Runs the world map menu. The map is a scrollable column of hangars, with a plane that moves
 * between them through FlightPath, a cloud cover above the reachable stages, and popups for
 * locked, building or star-locked hangars. ShowMenu decides where the plane starts from saved
 * progress and the previous menu state, and it may begin a one-second scroll that Update drives
 * while FlightPath tweens. inInfobox marks that an info box or an animated flight owns the view,
 * so the scroll is not snapped to the plane; HideMenu clears it. Touch handlers act only in the
 * Navigation state.
 */
using UnityEngine;

public class WorldMap : MenuBase
{
	const string StateNavigation = "Navigation";
	const string StateLevelInfo = "LevelInfo";
	const float SCROLL_TIME = 1f;
	tk2dUIScrollableArea scrollArea;
	FSM fsm;
	float contentLength;
	bool inInfobox;
	GameObject Cat;
	
	public GameObject cloudCover;
	public AudioClip underConstructionClip;
	public AudioClip clickClip;
	public AudioClip starLockClip;
	
	float originalContentLength = 0f;
	
	float mapScrollTimer = 0f;
	float mapScrollY = 0f;
	float mapScrollStartY = 0f;
	
	public override void Awake ()
	{
		ourState = UIController.MenuState.WorldMap;
		
		base.Awake ();
		
		// The original content length is kept so SetCloudCoverPosition can restore it when no
		// hangar is unlocked.
		Vectrosity.VectorLine.SetCamera3D(Camera.camera);
		scrollArea = GetComponentInChildren<tk2dUIScrollableArea> ();
		originalContentLength = scrollArea.ContentLength;
		
		CreateFSM ();
		
		// Stages are loaded only in play mode.
		if (Application.isPlaying) {
			StageManager.Instance.LoadStages();
		}
		
		
	}
	
	void Start() {
		// Cached here and toggled in ShowMenu from the CatCollected preference.
		Cat = gameObject.GetComponentInChildren<Cat>().gameObject;
	}
	
	void CreateFSM () {
		fsm = new FSM ();
		// Neither state has callbacks or transitions, so the machine stays in Navigation once
		// started, and only its state name is read, to gate input.
		FSM.State navigation = fsm.NewState (StateNavigation);
		FSM.State levelInfo = fsm.NewState (StateLevelInfo);
	}
	
	public override void ShowMenu ()
	{
		base.ShowMenu ();
		SetCloudCoverPosition ();
		Buttons.SetButtonSelected ("load", true);
		Buttons.Show ();
		Buttons.HideButton ("load");
		
		Hangar[] hangars = gameObject.transform.GetComponentsInChildren<Hangar> ();
		Hangar firstHangar = null;
		// Every hangar refreshes its stage and is marked alive, and the hangar flagged as the
		// first stage becomes the fallback warp target.
		foreach (var hangar in hangars) {
			hangar.UpdateStage();
			hangar.IsAlive = true;
			if(hangar.StageInfo.ThisIsFirstStage){
				firstHangar = hangar;
			}
		}
		if(HPlayerPrefs.GetInt("CatCollected", 0) == 1)
			Cat.SetActive(true);
		else
			Cat.SetActive(false);
			
		UIController.MenuState prevState = Controller.GetPreviousState ();

		// A true value set earlier by a hangar touch is kept; otherwise, returning from any
		// stage-start screen counts as being in an info box.
		if (inInfobox == false) {
			inInfobox = (prevState == UIController.MenuState.StageStart ||
						prevState == UIController.MenuState.StageStartBoss	||
						prevState == UIController.MenuState.StageStartChallenge);
		}

		if (inInfobox == false) {
			Hangar nextHangar = null;
			if (HPlayerPrefs.HasKey ("CompletedStage")) {
				string completedStage = HPlayerPrefs.GetString ("CompletedStage");
				Hangar completedHangar = StageManager.Instance.GetStageHangar (completedStage);
				
				// A saved stage with no hangar sends the plane to the first hangar and deletes the
				// saved key.
				if(completedHangar == null) { //Stage info doesn't be found with that SceneName. Update WorldMap warping to the top
					FlightPath.Instance.WarpToHangar (firstHangar);
					HPlayerPrefs.DeleteKey ("CompletedStage");
				}else {
					nextHangar = StageManager.Instance.GetNextNormalHangar (completedStage);
					if (nextHangar != null && nextHangar.LevelState == Hangar.State.Unlocked) {
						// A distance of 0 means the next stage has no record yet.
						if (Statistics.Instance().GetStageRecord(nextHangar.StageInfo.SceneName).distance == 0) { //Stage is not played yet
							if (prevState == UIController.MenuState.StageEnd) {
								if (nextHangar.StageInfo.LevelType == StageType.Normal && nextHangar.StageInfo.isBrandedLevel == false) {
									if(FlightPath.Instance.StartHangar == null){
										FlightPath.Instance.WarpToHangar(completedHangar);
									}
									// The target is the hangar's y on the map, its own local y
									// plus its parent's; for example, 3 inside a group at 40 gives
									// 43.
									mapScrollY = nextHangar.transform.localPosition.y
										+ nextHangar.transform.parent.transform.localPosition.y;
									mapScrollStartY = FlightPath.Instance.PlaneMapObject.transform.localPosition.y;
									mapScrollTimer = SCROLL_TIME;
									
									FlightPath.Instance.FlyToHangar (nextHangar, SCROLL_TIME);
									nextHangar.SetHangarSelected (nextHangar);
									// Setting this skips the snap to the plane below, so the
									// scroll animation in Update is not overridden.
									inInfobox = true;
								}
							}else {
								// Outside the end-of-stage case, the plane jumps straight to the
								// unplayed hangar without animation.
								nextHangar.SetHangarSelected (nextHangar);
								FlightPath.Instance.WarpToHangar (nextHangar);
							}
						}
					}
			    }
				
				// Coming from startup or loading always lands on a hangar: the next hangar when
				// one was found, otherwise the first.
				if ((prevState == UIController.MenuState.Init) || (prevState == UIController.MenuState.Loading)) { //when level is selected from elsewhere play, select specific hangar
					if(nextHangar == null) {
						nextHangar = firstHangar;
					}
					FlightPath.Instance.WarpToHangar (nextHangar);
					nextHangar.SetHangarSelected (nextHangar);
				}
			}else {
				// Without saved progress, the plane warps to the current stage's hangar if it has
				// one.
				Hangar currentHangar = StageManager.Instance.GetCurrentStageHangar ();
				if (currentHangar != null) {
					FlightPath.Instance.WarpToHangar (currentHangar);
					currentHangar.SetHangarSelected (currentHangar);
				}
			}		
		}
		
		if (inInfobox == false) {
			UpdateScrollPosition (FlightPath.Instance.PlaneMapObject.transform.localPosition.y);
		}
		
		fsm.Start (StateNavigation, this.gameObject);
	}
	
	void UpdateScrollPosition (float pos) {
		// Converts a y offset into a scroll fraction of the scrollable span; for example, pos 10
		// with content 60 and visible 20 gives 0.01 + 10/40 = 0.26.
		scrollArea.SetScrollPercentWithoutEvent (0.01f + pos / (scrollArea.ContentLength - scrollArea.VisibleAreaLength));
	}
	
	void SetCloudCoverPosition() {
		if (cloudCover == null) {
			return;
		}
		// Starts at the highest unlocked hangar and steps forward up to two normal hangars,
		// stopping early when the chain ends.
		Hangar nextNormalHangar = StageManager.Instance.GetHighestUnlockedHangar();
		if(nextNormalHangar != null) {
			Hangar nextBrandedHangar= StageManager.Instance.GetNextNormalHangar(nextNormalHangar);
			if(nextBrandedHangar != null) {
				Hangar nextHangar = StageManager.Instance.GetNextNormalHangar(nextBrandedHangar);
				if(nextHangar != null) {
					nextNormalHangar = nextHangar;
				} else {
					nextNormalHangar = nextBrandedHangar;
				}
			}
						
			Vector3 pos = Vector3.zero;
			pos = nextNormalHangar.transform.position;
			// The cover sits ten half-heights above that hangar but keeps its own x and z; for
			// example, a hangar at y 30 with extents.y 0.5 puts it at 35.
			pos.y += nextNormalHangar.renderer.bounds.extents.y*10;
			pos.x = cloudCover.transform.position.x;
			pos.z = cloudCover.transform.position.z;
			cloudCover.transform.position = pos;
			cloudCover.SetActive(true);
			

			// Scrolling ends just past the cover: with the container at 0 and the cover at 35, the
			// content length becomes 39.
			scrollArea.ContentLength = pos.y - scrollArea.contentContainer.transform.position.y + 4f;
			
		} else {
			cloudCover.SetActive(false);
			scrollArea.ContentLength = originalContentLength;
		}
	}
	
	float GetHangarPositionInScrollableArea (Hangar h) {
		return (h.transform.position.y - scrollArea.contentContainer.transform.position.y) / scrollArea.ContentLength;
	}

	public override void HideMenu ()
	{
		Buttons.SetButtonSelected ("load", false);
		Buttons.Hide ();
		
		Hangar[] hangars = gameObject.transform.GetComponentsInChildren<Hangar> ();
		foreach (var hangar in hangars) {
			hangar.IsAlive = false;
		}
		
		Disable ();
		inInfobox = false;
	}

	public override void Update ()
	{
		// Input and animation run only while this menu is the current state, and once gameplay
		// starts the whole map object is deactivated.
		if (Controller.CurrentState == ourState) {
			fsm.Update ();
			base.Update ();
			
			// Swipe scrolling is off while the plane tweens.
			scrollArea.allowSwipeScrolling = !(FlightPath.Instance != null && FlightPath.Instance.Tweening);

			if (FlightPath.Instance.Tweening) {
				mapScrollTimer -= tk2dUITime.deltaTime;
				// t runs from 0 to 1 as the one-second timer drains, easing the scroll from the
				// plane's start y to the target hangar's y.
				float y = Mathf.SmoothStep (mapScrollStartY, mapScrollY, 1f - mapScrollTimer);
				UpdateScrollPosition (y);
			}

		} else if (gameObject.activeSelf && Controller.CurrentState == UIController.MenuState.Ingame) {
			gameObject.SetActive (false);
		}
	}

	public override bool OnItemDown(tk2dUIItem menuItem) {		
		if (fsm.CurrentStateName != StateNavigation) {
			return false;
		}
		
		// The touched UI item's parent must hold the Hangar component; other items are ignored.
		GameObject hangarObject = menuItem.gameObject.transform.parent.gameObject;
		Hangar hangar = hangarObject.GetComponent<Hangar> ();
		if (hangar == null)
			return false;
		
		// The default click sound plays at a raised pitch, and the building and boss-unlock cases
		// swap the clip and reset the pitch to 1.
		menuItem.audio.clip = clickClip;
		menuItem.audio.pitch = 1.42f;
		
		switch (hangar.LevelState) {
		case Hangar.State.Locked:
			inInfobox = true;
			Controller.ShowPopUp ("STR_SRC6");
			break;
		case Hangar.State.InConstruction:
			inInfobox = true;
			menuItem.audio.clip = underConstructionClip;
			menuItem.audio.pitch = 1.0f;
			Controller.ShowPopUp ("STR_SRC57", hangar.GetBuildingTimeText());
			break;
		case Hangar.State.Unlocked:
			inInfobox = true;
			bool isLocked = false;
			switch (hangar.StageInfo.LevelType) {
			case StageType.Boss: //star locked
				// These are the stars still needed; for example, a limit of 20 with 14 collected
				// shows 6 in the popup and blocks selection.
				int starsLeft = (hangar.StageInfo.BossMedalLimit - Statistics.Instance().GetStarCount());
				if(starsLeft > 0) {
					isLocked = true;
					Controller.ShowPopUp ("STR_SRC55", starsLeft);
				}
				else {
					// With enough stars, the lock-opening sound and animation play only while the
					// per-stage open key is absent.
					if(HPlayerPrefs.HasKey("HangarBoss_"+hangar.StageInfo.SceneName+"_open") == false) {
						menuItem.audio.clip = starLockClip;
						menuItem.audio.pitch = 1.0f;
						hangar.OpenBossLock();
					}
				}
				break;
			}
			if (isLocked == false) {
				hangar.SetHangarSelected (hangar);
				FlightPath.Instance.OpenInfo (hangar,
					(hangar.StageInfo.SceneName == StageManager.Instance.SelectedStage) ? 0f : 0.7f);
				// The info box counts as open only when the stage is over or when a hangar other
				// than the current stage's is touched.
				inInfobox = StageManager.Instance.StageOver || StageManager.Instance.CurrentStage != hangar.StageInfo.SceneName;
			}
			break;
		}
		// The sound plays only with sound effects enabled, and the touch is consumed in every case
		// that reaches here.
		if (Settings.Instance() != null && Settings.Instance().SfxEnabled == true) {
			menuItem.audio.Play();
		}
		return true;
	}

	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		if (fsm.CurrentStateName != StateNavigation) {
			return false;
		}

		switch(menuItem.name)
		{
		case "buttonAvatar":
			Controller.PushLeaderboards(Leaderboards.BoardType.Friends, "WorldMap");
			return true;
		case "buttonCat":
			Cat cat = GetComponentInChildren<Cat>();
			if(cat != null)
			   cat.OnItemClicked(menuItem);
			return true;
		case "buttonConnectFacebook":
			SocialFriends.Instance.Connect();
			return true;
		case "buttonInviteFB":
		{
			AppRequest appRequest = new AppRequest();
			// The localized message and title go in a request to the Facebook service, and the
			// callbacks below report the outcome with popups.
			appRequest.message = Localizer.Instance.Resolve("STR_SRC39", null, null).translation;
			appRequest.title = Localizer.Instance.Resolve("STR_SRC40", null, null).translation;
			appRequest.userIds = new string[]{""};
			appRequest.userInteractionMode = AppRequest.UserInteractionMode.PROMPT_CONFIRMATION_SUGGESTED;
			SkynestSocialManager.SendAppRequest(appRequest, SocialService.SOCIAL_SERVICE_FACEBOOK, OnAppRequestSuccess, OnAppRequestError);
			return true;
		}

		}
		return false;
	}

	public override bool OnItemUp(tk2dUIItem menuItem)
	{
		if ( fsm.CurrentStateName != StateNavigation ) {
			return false;
		}

		return false;
	}

	public override bool OnItemRelease(tk2dUIItem menuItem)
	{
		if ( fsm.CurrentStateName != StateNavigation ) {
			return false;
		}
		
		return false;
	}

	void OnAppRequestSuccess(SocialService service) {
		Utils.DebugLog("ScreenWorldMap.OnAppRequestSuccess:: " + service.ToString());
		Controller.ShowPopUp("STR_SRC2");
	}

	void OnAppRequestError(SkynestSocialManager.RequestError error, SocialService service) {
		Utils.DebugLog("ScreenWorldMap.OnAppRequestError:: " + service + " error = " + error.ToString());
		// Only outright failures show an error popup; other errors are only logged.
		if(error == SkynestSocialManager.RequestError.FAILED) {
			Controller.ShowPopUp("STR_SRC3");
		}
	}
}
