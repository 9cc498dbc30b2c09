using UnityEngine;

/// <summary>
/// Placed in a challenge stage: tells Statistics which way the stage measures its distance from
/// the start point.
/// </summary>
public class ChallegeMode : MonoBehaviour
{
	public static ChallegeMode Instance { get; private set; }

	public bool DownWards;	// Distance below the start
	public bool upWards;	// Distance above the start
	public bool sideWays;	// Horizontal distance either way

	void Awake()
	{
		Instance = this;
	}
}
