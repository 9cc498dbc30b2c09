using UnityEngine;

/// <summary>
/// A checkpoint the plane lands on. Its collider child is tagged "safezone" and its child
/// "StartPos" is where the plane restarts. A payable checkpoint can be landed on only once bought.
/// </summary>
public class safezone : MonoBehaviour
{
	public enum CheckpointType
	{
		First,
		Normal,
		Last
	}

	public CheckpointType m_type = CheckpointType.Normal;
	public int checkpointNumber;		// Save id of the checkpoint within its stage
	public string CheckpointName;
	public int Price;					// Coins asked for a payable checkpoint
	public bool isPayable;
	public bool isBought;
	public bool isBuyMenuOpened;		// The purchase offer is showing

	/// <summary>
	/// Returns the restart position when the checkpoint can be landed on (free or bought), else
	/// Vector3.zero.
	/// </summary>
	public Vector3 CheckpointReached()
	{
		if (isPayable && !isBought)
		{
			return Vector3.zero;
		}
		return transform.FindChild("StartPos").position;
	}

	/// <summary>
	/// True buys the checkpoint, false declines the offer; either way the offer closes.
	/// </summary>
	public void BuyCheckpoint(bool bought)
	{
		if (bought)
		{
			isBought = true;
		}
		isBuyMenuOpened = false;
	}
}
