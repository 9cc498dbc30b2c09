/*
 * Steps a material's main texture offset sideways in fixed jumps and can randomly flicker its
 * _TintColor. Every displayTimeBeforeMove seconds, Update moves the x offset by movement, left or
 * right, and resets it to startValue once it passes 1.515 in either direction. The flicker picks a
 * new random alpha, grey level or both on every frame, and only on materials that have _TintColor.
 */
using UnityEngine;

/* Attach this to the object with the material to be
 *  scrolled
 */
public class UVScrollerLED : MonoBehaviour
{
    // Attach the material that is to be scrolled
    // Here we assume it is the main texture of the material
    public float movement = 0.01515f;
    public float displayTimeBeforeMove = 0.25f;
    public bool moveLeft = true;
    public bool randomizeAlpha = false;
    public bool randomizeTintColor = false;
    private Vector2 UVScroll = new Vector2(0.0f, 0.0f);
    private float startValue = 0.0f;
    private Color tintColor;

    private float moveTimer = 0.0f;
    private bool allowMove = false;

    // Set up control parameters
    void Start()
    {
        if (renderer.material.HasProperty("_TintColor"))
        {
            tintColor = renderer.material.GetColor("_TintColor");
        }

        moveTimer = 0.0f;
        allowMove = false;
        UVScroll = renderer.material.mainTextureOffset;
        UVScroll.x = startValue;
    }

    void Update()
    {
        // Scaled time is used, so stepping halts while Time.timeScale is 0. The timer resets to
        // zero instead of subtracting the interval, so leftover time is dropped: with 0.25 s and
        // 0.3 s elapsed, the next step still waits a full 0.25 s.
        moveTimer += Time.deltaTime;

        if (moveTimer >= displayTimeBeforeMove)
        {
            moveTimer = 0.0f;
            allowMove = true;
        }

        if (allowMove)
        {
            allowMove = false;
            // Scroll texture offset
            if (moveLeft)
            {
                UVScroll.x += movement;
                // At the default step of 0.01515, the offset wraps after about 100 steps, about 25
                // s at the default interval.
                if (UVScroll.x >= 1.515f)
                {
                    UVScroll.x = startValue;
                }
            }
            else
            {
                UVScroll.x -= movement;
                if (UVScroll.x <= -1.515f)
                {
                    UVScroll.x = startValue;
                }
            }

            renderer.material.mainTextureOffset = UVScroll;
        }

        if (randomizeAlpha)
        {
            if (renderer.material.HasProperty("_TintColor"))
            {
                // Draws a new alpha between 0.5 and 1 each frame, keeping the RGB read in Start or
                // set by the grey branch below.
                tintColor.a = Random.Range(0.5f, 1.0f);
                renderer.material.SetColor("_TintColor", tintColor);
            }
        }

        if (randomizeTintColor)
        {
            if (renderer.material.HasProperty("_TintColor"))
            {
                // One value for all three channels gives a grey tint between 0.5 and 0.75.
                float randomNum = Random.Range(0.5f, 0.75f);
                tintColor.r = randomNum;
                tintColor.g = randomNum;
                tintColor.b = randomNum;
                renderer.material.SetColor("_TintColor", tintColor);
            }
        }
    }
}
