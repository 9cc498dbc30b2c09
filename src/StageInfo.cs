using System;
using UnityEngine;

/// <summary>
/// Describes one stage; each world-map Hangar holds one. The start and end objects live in the
/// stage scene, which is loaded later, so they are looked up under the stage root by name.
/// </summary>
[Serializable]
public class StageInfo
{
	public enum WORLD_TYPE
	{
		Welcome,
		Grass,
		Winter,
		Future,
		Desert
	}

	/// <summary>
	/// The treasure of the stage; its value indexes ScreenWheelOfFortune.SymbolSprites.
	/// </summary>
	public enum TreasureType
	{
		None = 0,
		Coins,
		Bolts,
		Cat
	}

	public string SceneName;
	public string RootObjectName;	// Name of the stage root; null means the scene name
	public string StageName;		// Text id of the stage name
	public StageType LevelType;
	public WORLD_TYPE WorldType;
	public bool ThisIsFirstStage;
	public bool ThisIsLastStage;
	public bool SpecialStage;		// Not part of the normal stage chain
	public string VisibleStageId;
	public bool UnderConstructionWhenUnlocking;
	public int BossMedalLimit;		// Stars needed to open a boss stage
	public int MedalCrashCount;		// Star for at most this many crashes
	public int MedalDistance;		// Star for at most this distance
	public int Difficulty;
	public int CoinsInStage;
	public int CheckpointsInStage;
	public bool isBrandedLevel;
	public bool noBrandedInterstitial;
	public TreasureType Treasure;

	/// <summary>
	/// The stage's start object, under the loaded stage root.
	/// </summary>
	public GameObject StartPoint
	{
		get { return FindInStage("StartPoint"); }
	}

	/// <summary>
	/// The stage's end object, under the loaded stage root. Can be null!
	/// </summary>
	public GameObject EndPoint
	{
		get { return FindInStage("EndPoint"); }
	}

	GameObject FindInStage(string name)
	{
		GameObject root = GameObject.Find(RootObjectName != null ? RootObjectName : SceneName);
		if (root == null)
		{
			return null;
		}
		Transform t = root.transform.FindChild(name);
		return t != null ? t.gameObject : null;
	}
}
