/*
 * Animates a water surface by scrolling a material's main texture offset and pulsing its
 * _TintColor alpha, swapping between two wave textures each time the fade reaches its low end.
 * Time is measured with realtimeSinceStartup, so the water keeps moving while Time.timeScale is 0.
 * In normal mode, each axis either goes back and forth between 0 and its maximum or climbs from 0
 * and wraps back to 0. In shoreline mode, only y moves back and forth between 0 and shoreLineSize,
 * rising faster than it falls. The alpha moves by multiplier each frame between minAlpha and
 * maxAlpha, so the fade speed depends on the frame rate.
 */
using UnityEngine;

public class WaterEffect : MonoBehaviour
{
    private Vector2 UVScrollOffset = new Vector2(0.0f, 0.0f);
    
    public Texture2D waveTexture1;
    public Texture2D waveTexture2;
    private int textureC = 0;
    
    public bool fadeIn = false;
    private float fadeAmount = 1.0f;
    public float maxAlpha = 0.2f;
    public float minAlpha = 0.05f;
    public float multiplier = 0.001f;
    private Color localColor = new Color();
    
    /// <summary>
    /// Real time of the previous frame; Update takes deltaTime as the gap since then.
    /// </summary>
    private float timeReset = 1.0f;
    
    public float xSpeed;
    public float ySpeed;
    
    private float xUVValue = 0.0f;
    public float maxXValue = 0.5f;
    private bool xValueInc = true;
    
    private float yUVValue = 0.0f;
    public float maxYValue = 0.5f;
    private bool yValueInc = true;
    
    private float deltaTime = 0.0f;
    
    public bool shoreLine;
    
    public bool loopX;
    public bool loopY;

    public float shoreLineSize = 0.0f;
    private float shoreWaveC = 0.0f;
    private bool shorewaveDirection = false;
	
	void Start ()
	{
        textureC = 0;
        timeReset = Time.realtimeSinceStartup;
		// Without fadeIn, the effect starts at maxAlpha with a texture chosen from the shared
		// material's name; with fadeIn, it starts faint at minAlpha and keeps the material's
		// texture until the first low point swaps it.
		if(!fadeIn)
		{
			fadeAmount = maxAlpha;
			if(renderer.sharedMaterial.name == "WaterEffect")
			{
		        renderer.material.SetTexture("_MainTex", waveTexture2);		
			}
			else
			{
		        renderer.material.SetTexture("_MainTex", waveTexture1);		
			}
		}				
		if(fadeIn)
        {
            fadeAmount = minAlpha;
        }
        // Only the alpha is replaced; red, green and blue come from the material's current tint.
        localColor = new Color(renderer.material.GetColor("_TintColor").r, renderer.material.GetColor("_TintColor").g, renderer.material.GetColor("_TintColor").b, fadeAmount);
        renderer.material.SetColor("_TintColor", localColor);
	}
	
	
	private void Update ()
	{
        deltaTime = Time.realtimeSinceStartup - timeReset;
        timeReset = Time.realtimeSinceStartup;

        if (!shoreLine)
        {
            if (loopX)
            {
                if (xValueInc)
                {
                    // The move is taken only if it stays within 0 to maxXValue; otherwise the
                    // frame only reverses direction, so the value never overshoots but holds still
                    // for one frame at each turn.
                    if ((xUVValue + deltaTime * xSpeed) <= maxXValue)
                    {
                        xUVValue += deltaTime * xSpeed;
                    }
                    else
                    {
                        xValueInc = false;
                    }
                }
                else
                {
                    if ((xUVValue - deltaTime * xSpeed) >= 0f)
                    {
                        xUVValue -= deltaTime * xSpeed;
                    }
                    else
                    {
                        xValueInc = true;
                    }
                }
            }
            else
            {
                // Without looping, the offset grows until it reaches 1 and then snaps to 0,
                // possibly passing 1 by one step first, e.g. 0.98 plus 0.05 gives 1.03, then 0.
                if (xUVValue < 1.0f)
                {
                    xUVValue += deltaTime * xSpeed;
                }
                else
                {
                    xUVValue = 0.0f;
                }
            }


            if (loopY)
            {
                if (yValueInc)
                {
                    if ((yUVValue + deltaTime * ySpeed) <= maxYValue)
                    {
                        yUVValue += deltaTime * ySpeed;
                    }
                    else
                    {
                        yValueInc = false;
                    }
                }
                else
                {
                    if ((yUVValue - deltaTime * ySpeed) >= 0f)
                    {
                        yUVValue -= deltaTime * ySpeed;
                    }
                    else
                    {
                        yValueInc = true;
                    }
                }
            }
            else
            {
                if (yUVValue < 1.0f)
                {
                    yUVValue += deltaTime * ySpeed;
                }
                else
                {
                    yUVValue = 0.0f;
                }
            }


            UVScrollOffset.x = xUVValue;
            UVScrollOffset.y = yUVValue;
        }
        else
        {
            if (shorewaveDirection)
            {
                // Rises at 0.05 per second and falls at 0.04 per second, and can pass
                // shoreLineSize or drop below zero by one step before turning.
                shoreWaveC += deltaTime * 0.05f;
                if (shoreWaveC > shoreLineSize)
                {
                    shorewaveDirection = false;
                }
            }
            else
            {
                shoreWaveC -= deltaTime * 0.04f;
                if (shoreWaveC < 0.0f)
                {
                    shorewaveDirection = true;
                }
            }

            // x keeps its last value while in this mode.
            UVScrollOffset.y = shoreWaveC;
        }

        renderer.material.mainTextureOffset = UVScrollOffset;


        if (fadeIn)
        {
            // Alpha moves a fixed amount per frame, not per second: at multiplier 0.001, going
            // from 0.05 to 0.2 takes 150 frames, about 2.5 s at 60 fps.
            if ((fadeAmount + multiplier) <= maxAlpha)
            {
                fadeAmount += multiplier;
                localColor.a = fadeAmount;
            }
            else
            {
                fadeIn = false;
                textureC++;
            }
        }
        else
        {
            if ((fadeAmount - multiplier) >= minAlpha)
            {
                fadeAmount -= multiplier;
                localColor.a = fadeAmount;
            }
            else
            {
                // At the faint end, the texture switches to the other wave texture before fading
                // back in.
                fadeIn = true;
                textureC++;
                if (renderer.material.GetTexture("_MainTex") == waveTexture1)
                {
                    renderer.material.SetTexture("_MainTex", waveTexture2);
                }
                else
                {
                    renderer.material.SetTexture("_MainTex", waveTexture1);
                }
            }
        }

        renderer.material.SetColor("_TintColor", localColor);
	}

	/// <summary>
	/// Swaps to the other wave texture on demand; any texture other than waveTexture1 counts as the
	/// second, so it is replaced by waveTexture1.
	/// </summary>
	public void SwitchTexture()
	{
		if(renderer.material.GetTexture("_MainTex") == waveTexture1)
		{
	        renderer.material.SetTexture("_MainTex", waveTexture2);
		}
		else
		{
	        renderer.material.SetTexture("_MainTex", waveTexture1);
		}
	}
}
