using UnityEngine;

/// <summary>
/// An object that can show the sponsor's art: ApplyBrandedSprite puts the delivered native ad
/// texture on its renderer.
/// </summary>
public class BrandedObjectComponent : MonoBehaviour
{
	public bool UsesBrandedTexture { get; private set; }

	public void ApplyBrandedSprite()
	{
		renderer.material.mainTexture = Advertisement.Instance.NativeAd.Content.texture;
		UsesBrandedTexture = true;
	}
}
