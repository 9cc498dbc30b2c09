using UnityEngine; 

/*
 * This script extremely poorly written due to a last minute request
 * from the artist to be able to make the pixel bolts sprialy and
 * shrink in at various different scales and speeds.
 */
/// <summary>
/// Pixel that drifts up and fades its tint alpha, and sometimes spirals inward.
/// </summary>
public class PixelFader : MonoBehaviour {
	
	public bool fadeTrue;
	float fadeAmount;
	Color fadeColor = new Color(1.0F,1.0F,1.0F,1.0F);
	float speed = 1;
	bool spiral;
	Vector3 originalPosition;
	float timeElapsed;
	Vector3 newPosition;
	float oldAlphaValue;

	// Use this for initialization
	void Start () {
		timeElapsed = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if(fadeTrue){
			transform.Translate(0,0.001f*speed * Time.timeScale ,0);
			fadeAmount -= Time.deltaTime;			
			// Alpha is only written once it has dropped 0.05 below the last value, limiting
			// material updates.
			if(fadeAmount <= (fadeColor.a-0.05f)){
				fadeColor.a = fadeAmount;
				renderer.material.SetColor("_TintColor", fadeColor);	
				if(fadeAmount <= 0){
					fadeTrue = false;
				}
			}
		}else{
			// Stays hidden until StartFade re-enables it.
			renderer.enabled = false;
			fadeAmount = 1;
		}		
		if(spiral){
			timeElapsed += Time.deltaTime;
			// Radius shrinks to zero over five seconds, scaled by speed.
			float amplitude = Mathf.Max(5-timeElapsed,0);
			amplitude *= 0.1f * (speed/2);
			
			newPosition.x = originalPosition.x + Mathf.Sin(Mathf.PI/2+timeElapsed*speed)*amplitude;
			newPosition.y = originalPosition.y + Mathf.Cos(Mathf.PI/2+timeElapsed*speed)*amplitude;
			newPosition.z = 2;

			transform.localPosition = newPosition;
		}
	}
	
	public void StartFade(){
		spiral = false;
		fadeColor.a = 1;
		renderer.material.SetColor("_TintColor", fadeColor);
		renderer.enabled = true;
		fadeTrue = true;
		fadeAmount = 1;
		speed = 0.5f;
		// Integer range gives 0 to 9.
		float randomNumber = Random.Range(0,10);
		//Large and slow pixel
		if(randomNumber >= 9){
			fadeAmount = 1.5f;
			newPosition.x = 0.25f; newPosition.y=0.25f; newPosition.z = 0.25f;
			transform.localScale = newPosition;
			speed = Random.Range(0,4);
		}
		//Medium and slowish pixel
		if(randomNumber >= 7 && randomNumber <= 8){
			fadeAmount = 1.25f;
			newPosition.x = 0.15f; newPosition.y=0.15f; newPosition.z = 0.15f;
			transform.localScale = newPosition;
			speed = Random.Range(0,2);
		}
		//Speedy small pixel
		if(randomNumber >= 4 && randomNumber <= 6){
			fadeAmount = 1.15f;
			newPosition.x = 0.2f; newPosition.y=0.2f; newPosition.z = 0.2f;
			transform.localScale = newPosition;
			speed = Random.Range(0.2f,0.5f);
		}
		// Only 19 of the integers 0 to 19 qualify, so about one pixel in twenty spirals.
		int flipCoin = Random.Range(0,20);
		if(flipCoin>18){
			originalPosition = transform.localPosition;
			spiral = true;	
		}
	}
}
