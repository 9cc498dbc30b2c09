/*
 * Animates the renderer's material texture offset each frame using real time, so Time.timeScale
 * does not slow it. In normal mode both offsets climb by speed times elapsed time and drop to 0
 * once they reach 1. In shore mode only the vertical offset bounces back and forth between 0 and
 * shoreLineSize.
 */
using UnityEngine;

//This script scrolls the uv so that we get a moving offset in our texture

public class UVScrollerWorldMapEffects : MonoBehaviour
{
    public float xSpeed;
    public float ySpeed;
    public bool shoreLine;
    public float shoreLineSize;

    private Vector2 UVScrollOffset = new Vector2( 0, 0 );
    private float xUVValue;
    private float yUVValue;
    private float timeReset = 1.0f;
    private float deltaTime;
    private float shoreWaveC;
    private bool shorewaveDirection = true;

    void Start()
    {
        timeReset = Time.realtimeSinceStartup;
    }

    void Update()
    {
        // Real seconds elapsed since the last frame; Start seeds timeReset so the first frame's
        // delta stays small.
        deltaTime = Time.realtimeSinceStartup - timeReset;
        timeReset = Time.realtimeSinceStartup;

        if ( !shoreLine )
        {

            // The reset happens on the frame after the value reaches 1, which drops any overshoot.
            if ( xUVValue < 1 )
            {
                xUVValue += ( deltaTime * xSpeed );
            }
            else xUVValue = 0;

            if ( yUVValue < 1 )
            {
                yUVValue += ( deltaTime * ySpeed );
            }
            else yUVValue = 0;

            UVScrollOffset.x = xUVValue;
            UVScrollOffset.y = yUVValue;
        }
        else
        {
            //just vertical movement
            if ( shorewaveDirection )
            {
                // Example: ySpeed 0.05 with shoreLineSize 0.1 takes two seconds each way.
                shoreWaveC = shoreWaveC + ( deltaTime * ySpeed );
                if ( shoreWaveC > shoreLineSize )
                {
                    shoreWaveC = shoreLineSize;
                    shorewaveDirection = false;
                }
            }
            else
            {
                shoreWaveC = shoreWaveC - ( deltaTime * ySpeed );
                if ( shoreWaveC < 0 )
                {
                    shoreWaveC = 0;
                    shorewaveDirection = true;
                }
            }

            UVScrollOffset.y = shoreWaveC;
        }
        renderer.material.mainTextureOffset = UVScrollOffset;
    }
}
