/*
 * Destroys its GameObject once destroyAfter seconds of scaled game time pass.
 */
using UnityEngine;

public class DestroyAfterAwhile : MonoBehaviour 
{

	public float destroyAfter = 1f;

	void Start () 
	{
	
	}
	
	void Update () 
	{
		destroyAfter -= Time.deltaTime;
		if (destroyAfter <= 0f)
		{
			Destroy(gameObject);
		}	
	}
}
