/*
 * Flickers a material's _TintColor on every frame. randomizeAlpha picks a new alpha between 0.5
 * and 1, and randomizeTintColor picks a new grey level between 0.5 and 0.75 for all three colour
 * channels. Materials without that property are left unchanged.
 */
using UnityEngine;

/* Attach this to the object with the material to be
 *  scrolled
 */
public class UVScrollerLEDLightEffect : MonoBehaviour
{
    public bool randomizeAlpha = false;
    public bool randomizeTintColor = false;
    private Color tintColor;

    // Set up control parameters
    void Start()
    {
        // The starting colour is read once, so randomising one part keeps the others.
        if (renderer.material.HasProperty("_TintColor"))
        {
            tintColor = renderer.material.GetColor("_TintColor");
        }
    }

    void Update()
    {
        if (randomizeAlpha)
        {
            if (renderer.material.HasProperty("_TintColor"))
            {
                tintColor.a = Random.Range(0.5f, 1.0f);
                renderer.material.SetColor("_TintColor", tintColor);
            }
        }

        if (randomizeTintColor)
        {
            if (renderer.material.HasProperty("_TintColor"))
            {
                float randomNum = Random.Range(0.5f, 0.75f);
                tintColor.r = randomNum;
                tintColor.g = randomNum;
                tintColor.b = randomNum;
                renderer.material.SetColor("_TintColor", tintColor);
            }
        }
    }
}
