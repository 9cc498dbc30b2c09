using UnityEngine;
using RENROREX.Signals;

/// <summary>
/// This listener takes no action on any chain message it receives.
/// </summary>
public class TestFlighter : MonoBehaviour, IChainListener
{
	public string iosToken;
	
	string token;
	
	// Use this for initialization
	void Awake()
	{
		token = "placeholder";
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
	
	#region IChainListener implementation
	
	public void Listen<T>(T message)
	{
		
	}
	
	#endregion
}
