/*
 * Plays the first stages through touches, drops, clicks and time, and checks the plane's flight,
 * crashes, checkpoints, coins, stage end and the special stages. Helpers find the plane by its
 * object name Cplane and each checkpoint by its safezone component, and AssertAt compares the
 * plane's x and y to one decimal place. Each test starts a new game with Fresh.Game, except the
 * one that registers and loads its own scene with a bare TestingFlyController plane. Scenes.Start
 * launches the game again from its saves.
 */
using UnityEngine;
using Xunit;

public class FlyTest
{
	static GameObject Plane()
	{
		return GameObject.Find("Cplane");
	}

	static safezone Checkpoint(int number)
	{
		return GameObject.Find("Checkpoint" + number).GetComponent<safezone>();
	}

	static Vector3 StartPos(int number)
	{
		// Each checkpoint has a child named StartPos; a run restarting from that checkpoint begins
		// at its position.
		return Checkpoint(number).transform.FindChild("StartPos").position;
	}

	static void AssertAt(Vector3 expected)
	{
		// Precision 1 rounds both values to one decimal before they are compared.
		Assert.Equal(expected.x, Plane().transform.position.x, 1);
		Assert.Equal(expected.y, Plane().transform.position.y, 1);
	}

	/// <summary>
	/// The plane's angle, nose up above 0, and how much its sprite for that angle shows.
	/// </summary>
	static float Angle()
	{
		float z = Plane().transform.eulerAngles.z;
		// eulerAngles.z lies in [0, 360). Values above 180 are made negative, so 350 becomes -10
		// and a nose-down angle is below 0.
		return z > 180f ? z - 360f : z;
	}

	static float Shown(string sprite)
	{
		// Alpha of the sprite's colour, which is above 0 while the sprite shows.
		return GameObject.Find(sprite).GetComponent<SpriteRenderer>().color.a;
	}

	[Fact]
	public void HoldingRunsTheMotorAndReleasingGlidesLeavingATrail()
	{
		Fresh.Game();

		Scenes.Touch(true);
		Player.Run(1f);
		// With the motor on, the plane moves right faster than 5 and climbs, nose 30 to 90 degrees
		// up.
		Assert.True(Plane().rigidbody2D.velocity.x > 5f && Plane().rigidbody2D.velocity.y > 0f);
		Assert.InRange(Angle(), 30f, 90f);
		Assert.True(Shown("airplane_45") > 0f);
		Assert.Equal(Utils.DistanceFormat(Statistics.Instance().TotalDistance), Fresh.Text("currentFlightDistanceText"));
		Assert.True(Statistics.Instance().TotalDistance > 10f);
		// A trail piece past x 5 is being drawn.
		Assert.Contains(Object.FindObjectsOfType<PixelFader>(), p => p.renderer.enabled && p.transform.position.x > 5f);

		Scenes.Touch(false);
		Player.Run(1.1f);
		// After release the plane glides: it sinks with the nose 1 to 30 degrees down.
		Assert.True(Plane().rigidbody2D.velocity.y < 0f);
		Assert.InRange(Angle(), -30f, -1f);
		Assert.True(Shown("airplane_315") > 0f);
		Assert.Equal(UIController.MenuState.Ingame, UIController.Instance.CurrentState);
	}

	[Fact]
	public void ACrashShowsTheCrashScreenAndTwoTapsOrRetryRestartFromTheCheckpoint()
	{
		Fresh.Game();
		Fresh.Drop(30f, 3f, 1f);

		Assert.Equal(UIController.MenuState.Crash, UIController.Instance.CurrentState);
		// The crashed plane no longer moves under physics, and its wreck is a child of Ground.
		Assert.True(Plane().rigidbody2D.isKinematic);
		Assert.Equal("Ground", GameObject.Find("AirplaneCrashed(Clone)").transform.parent.name);
		Assert.Equal(Utils.DistanceFormat(Statistics.Instance().TotalDistance), Fresh.Text("distanceText"));
		Assert.Equal("1", Fresh.Text("crashesText"));

		// The first tap leaves the crash screen up; only the second one restarts.
		Scenes.Click("tapAgain");
		Assert.Equal(UIController.MenuState.Crash, UIController.Instance.CurrentState);
		Scenes.Click("tapAgain");
		Assert.Equal(UIController.MenuState.Ingame, UIController.Instance.CurrentState);
		AssertAt(StartPos(1));

		Fresh.Drop(30f, 3f, 1f);
		Assert.True(Scenes.Click("buttonRetry"));
		Assert.Equal(UIController.MenuState.Ingame, UIController.Instance.CurrentState);
		AssertAt(StartPos(1));
	}

	[Fact]
	public void TheTestPlaneCrashedWithTheTouchHeldWaitsForANewTouch()
	{
		Fresh.World();
		// A bare scene: a ground box 100 wide and a plane 3 above it, with the components and
		// sprite objects TestingFlyController is given.
		Player.RegisterScene("TestFlight", () =>
		{
			new GameObject("Ground").AddComponent<BoxCollider2D>().size = new Vector2(100f, 2f);
			GameObject plane = new GameObject("TestPlane");
			plane.transform.position = new Vector3(0f, 3f, 0f);
			plane.AddComponent<AudioSource>();
			plane.AddComponent<Rigidbody2D>();
			plane.AddComponent<BoxCollider2D>();
			TestingFlyController fly = plane.AddComponent<TestingFlyController>();
			foreach (string angle in new string[] { "45", "90", "135", "180", "225", "270", "315" })
			{
				GameObject sprite = new GameObject("airplane_" + angle);
				sprite.AddComponent<SpriteRenderer>();
				// Each sprite is stored by reflection in the public field named like the object,
				// so the names must match the field names exactly.
				typeof(TestingFlyController).GetField(sprite.name).SetValue(fly, sprite);
			}
			fly.propeller = new GameObject("propeller");
			fly.propeller.AddComponent<tk2dSpriteAnimator>();
			fly.crashSoundEmitter = new GameObject("crashSound");
			fly.crashSoundEmitter.AddComponent<AudioSource>();
		});
		Player.LoadScene("TestFlight");
		Scenes.Touch(true);
		// A fast downward push while the touch is still held.
		GameObject.Find("TestPlane").rigidbody2D.velocity = new Vector2(0f, -20f);
		Player.Run(0.2f);
		TestingFlyController test = Object.FindObjectOfType<TestingFlyController>();
		Assert.True(test.hit);
		Vector3 wreck = test.transform.position;

		Player.Run(1f);
		// While the touch stays down, the wreck stays put; a release and a new touch reset the
		// plane to its height of 3.
		Assert.Equal(wreck, test.transform.position);
		Scenes.Touch(false);
		Player.Run(0.1f);
		Scenes.Touch(true);
		Player.Run(0.05f);
		Assert.False(test.hit);
		Assert.Equal(3f, test.transform.position.y, 1);
	}

	[Fact]
	public void ACrashGivesTheUpcomingCoinsBackToTheStage()
	{
		Fresh.Game();
		Fresh.Drop(20f, 2.6f, 0.1f);
		GameObject coin = GameObject.Find("CollectableCoin0");
		// A collected coin is hidden and counted as upcoming until the plane lands.
		Assert.False(coin.renderer.enabled);
		Assert.Equal(1, PlayerData.Instance.UpcomingCoinCount);

		Player.Run(2f);

		Assert.Equal(UIController.MenuState.Crash, UIController.Instance.CurrentState);
		// The crash drops the upcoming coin, keeps the banked one, and makes the coin collectable
		// again.
		Assert.Equal(0, PlayerData.Instance.UpcomingCoinCount);
		Assert.Equal(1, PlayerData.Instance.CoinCount);
		Assert.True(coin.renderer.enabled);
		Assert.False(coin.GetComponent<Collectables>().IsCollected);
		Assert.True(coin.collider2D.enabled);
	}

	[Fact]
	public void LandingBanksTheCoinsAndABoughtCheckpointIsWhereTheNextRunResumes()
	{
		Fresh.Game();
		Player.Run(1f);
		Fresh.Drop(20f, 2.6f, 0.1f);
		Fresh.Drop(60f, 3f, 2f);

		// The landing banks the upcoming coin on top of the starting one, both in memory and in
		// the save.
		Assert.Equal(2, PlayerData.Instance.CoinCount);
		Assert.Equal(2, HPlayerPrefs.GetInt("PlayerDataCoinCount", 0));
		Assert.Equal("+1", Fresh.Text("textChangedCoins"));
		Assert.True(Checkpoint(2).isBuyMenuOpened);
		// The branded offer button is not shown on this stage.
		Assert.DoesNotContain("IngameShopBrandedBtn", Scenes.Buttons());
		Assert.True(Scenes.Click("buttonYes"));
		Assert.True(Checkpoint(2).isBought);
		Assert.Equal(1, PlayerData.Instance.CoinCount);
		// The purchase cost one coin and saved the checkpoint for resuming.
		Assert.Equal(1, HPlayerPrefs.GetInt("SaveCheckpoint", 0));

		Fresh.Drop(30f, 3f, 1f);
		Scenes.Click("buttonRetry");
		AssertAt(StartPos(2));
		Assert.Equal(1u, Statistics.Instance().Crashes);

		// On the next launch, play resumes at the bought checkpoint with its coin still collected.
		Scenes.Start();
		Assert.Equal(UIController.MenuState.Ingame, UIController.Instance.CurrentState);
		AssertAt(StartPos(2));
		Assert.True(GameObject.Find("CollectableCoin0").GetComponent<Collectables>().IsCollected);
		Assert.Equal(1, Statistics.Instance().GetStageRecord("Stage1").coinsCollected);
		// Down on the restored checkpoint: it stays bought.
		Player.Run(2f);
		Assert.False(Checkpoint(2).isBuyMenuOpened);
		Assert.Equal(1, PlayerData.Instance.CoinCount);
	}

	[Fact]
	public void ALandingGivesTheCheckpointStartOnlyWhenFreeOrBought()
	{
		Fresh.Game();
		FlyController fly = Plane().GetComponent<FlyController>();
		// Free checkpoints give their StartPos when landed on.
		Assert.Equal(StartPos(1), Checkpoint(1).CheckpointReached());
		Assert.Equal(StartPos(3), Checkpoint(3).CheckpointReached());

		Player.Run(1f);
		Fresh.Drop(60f, 3f, 2f);
		Assert.Equal(Checkpoint(2), fly.GetLastLandedCheckpoint());
		// Unbought, checkpoint 2 gives Vector3.zero, and the plane's start stays at checkpoint 1.
		Assert.Equal(Vector3.zero, Checkpoint(2).CheckpointReached());
		Assert.Equal(StartPos(1).x, fly.checkpointStartPos.x);

		// After BuyCheckpoint(false) it still gives zero; after BuyCheckpoint(true) it gives its
		// StartPos.
		Checkpoint(2).BuyCheckpoint(false);
		Assert.Equal(Vector3.zero, Checkpoint(2).CheckpointReached());
		Checkpoint(2).BuyCheckpoint(true);
		Assert.Equal(StartPos(2), Checkpoint(2).CheckpointReached());
	}

	[Fact]
	public void TheLastCheckpointFinishesTheStageWithItsRecordsAndUnlocksTheNext()
	{
		Fresh.Game();
		Player.Run(1f);
		Fresh.Drop(120f, 3f, 2f);

		Assert.Equal(UIController.MenuState.StageEnd, UIController.Instance.CurrentState);
		float distance = Statistics.Instance().TotalDistance;
		// A first run without crashes: its distance becomes the record, with three stars, the next
		// stage unlocked and the saved checkpoint removed.
		Assert.Equal(distance, Statistics.Instance().GetStageRecord("Stage1").distance);
		Assert.Equal(0u, Statistics.Instance().GetStageRecord("Stage1").crashes);
		Assert.Equal(3, Statistics.Instance().GetStarCount("Stage1"));
		Assert.Equal(Hangar.State.Unlocked, StageManager.Instance.GetStageHangar("Stage2").LevelState);
		Assert.False(HPlayerPrefs.HasKey("SaveCheckpoint"));
		Assert.Equal("1. Take-off", Fresh.Text("textStageName"));
		Assert.Equal("0/3", Fresh.Text("textCoins"));
		Assert.Equal("0/3", Fresh.Text("textCheckpoints"));
		Assert.True(GameObject.Find("recordBoxDistance").renderer.enabled);
		Player.Run(5f);
		// Five seconds later, the third star's animation is on frame 14.
		Assert.Equal(14, GameObject.Find("animStar3").GetComponent<tk2dSpriteAnimator>().CurrentFrame);

		Assert.True(Scenes.Click("buttonRestart"));
		Assert.Equal(UIController.MenuState.Ingame, UIController.Instance.CurrentState);
		AssertAt(StartPos(1));
		// A longer second run: the record keeps the shorter distance.
		Player.Run(1f);
		// An extra drop before the finish makes this run longer.
		Fresh.Drop(200f, 30f, 0.1f);
		Fresh.Drop(120f, 3f, 2f);
		Assert.Equal(UIController.MenuState.StageEnd, UIController.Instance.CurrentState);
		Assert.Equal(distance, Statistics.Instance().GetStageRecord("Stage1").distance);
		// No new record, so the record box stays hidden.
		Assert.False(GameObject.Find("recordBoxDistance").renderer.enabled);

		Assert.True(Scenes.Click("buttonNextLevel"));
		Assert.Equal(UIController.MenuState.WorldMap, UIController.Instance.CurrentState);

		// A finished stage is not resumed: the next run starts on the world map.
		Scenes.Start();
		Assert.Equal(UIController.MenuState.WorldMap, UIController.Instance.CurrentState);
	}

	[Fact]
	public void ATreasureStageShowsTheWheelAndTwoTouchesCollectItsCatForTheMap()
	{
		Fresh.Game();
		StageManager.Instance.UnlockStage("Stage2");
		StageManager.Instance.LoadStage("Stage2");
		Player.Run(4f);
		Fresh.Drop(120f, 3f, 2f);

		Assert.Equal(UIController.MenuState.WheelOfFortune, UIController.Instance.CurrentState);
		Assert.True(Scenes.Click("buttonOpen"));
		Assert.True(Object.FindObjectOfType<ScreenWheelOfFortune>().catPrize.activeSelf);
		// Okay is not taken right away; 1.1 s later it is.
		Assert.False(Scenes.Click("buttonOkay"));
		Player.Run(1.1f);
		Assert.True(Scenes.Click("buttonOkay"));

		Assert.Equal(UIController.MenuState.StageEnd, UIController.Instance.CurrentState);
		// The wheel gave neither coins nor power-ups: the single coin stays, and there are no
		// power-ups.
		Assert.Equal(1, PlayerData.Instance.CoinCount);
		Assert.Equal(0, PlayerData.Instance.PowerUpCount);
		Player.Run(3f);
		Scenes.Click("buttonNextLevel");
		Assert.Equal(UIController.MenuState.WorldMap, UIController.Instance.CurrentState);
		// The cat won here appears as a button on the world map.
		Assert.Contains("buttonCat", Scenes.Buttons());
	}

	[Fact]
	public void ABrandedStageHasTheSponsorsCoinsCheckpointOfferAndCrashScreenLink()
	{
		Fresh.Game();
		StageManager.Instance.UnlockStage("Stage3");
		StageManager.Instance.LoadStage("Stage3");
		Player.Run(4f);
		// A low flight over the coins onto the paid checkpoint.
		string printed = Fresh.Printed(() =>
		{
			// Four rounds of a 0.4 s touch and a 0.6 s glide, then 2 s to come down.
			for (int i = 0; i < 4; i++)
			{
				Scenes.Touch(true);
				Player.Run(0.4f);
				Scenes.Touch(false);
				Player.Run(0.6f);
			}
			Player.Run(2f);
		});
		Assert.Contains("BrandedCoinCollected", printed);
		// The branded coins are logged but not added to the upcoming coins.
		Assert.Equal(0, PlayerData.Instance.UpcomingCoinCount);
		Assert.True(Scenes.Click("IngameShopBrandedBtn"));
		// The branded button buys the checkpoint without spending the coin.
		Assert.True(Checkpoint(2).isBought);
		Assert.Equal(1, PlayerData.Instance.CoinCount);

		Scenes.Touch(true);
		Player.Run(1f);
		Scenes.Touch(false);
		Player.Run(3f);
		Assert.Equal(UIController.MenuState.Crash, UIController.Instance.CurrentState);
		// After a crash, the branded link on the crash screen opens a URL.
		Assert.Contains("OpenURL", Fresh.Printed(() => Scenes.Click("brandedLink")));
	}
}
