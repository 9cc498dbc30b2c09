/*
 * After the first left mouse press, lowers the TextMesh alpha by elapsed seconds each frame,
 * fading out in about one second.
 */
using UnityEngine;

public class FadeText : MonoBehaviour
{
	private bool fadeActive = false;
	private Color fadeColor = new Color ( 1, 1, 1, 1 );	
	
	void Start () 
	{
	}
	
	void Update() 
	{
		if ( !fadeActive ) 
		{
			if ( Input.GetMouseButton( 0 ) ) 
			{
				fadeActive = true;
			}
		}
		else
		{
			if ( fadeColor.a >= 0 )
			{
				GetComponent<TextMesh>().color = fadeColor;
				fadeColor.a -= Time.deltaTime;
			}
		}
	}
}
