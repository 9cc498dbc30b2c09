using UnityEngine;

/// <summary>
/// Shows the text textId of the current locale in the text mesh on its object: written each time
/// the object is shown and again when the locale changes. A text with arguments takes them from
/// the arguments delegate, which the owner of the mesh sets.
/// </summary>
public class TextMeshLocale : MonoBehaviour
{
	public string textId;

	public System.Func<object[]> arguments;

	private TextMeshParameters m_parameters;

	void Awake()
	{
		m_parameters = new TextMeshParameters(GetComponent<TextMesh>());
	}

	void OnEnable()
	{
		Translate();
	}

	/// <summary>
	/// A mesh whose id its owner sets later, as on an achievement group's header, waits for it.
	/// </summary>
	public void Translate()
	{
		if (textId == null)
		{
			return;
		}
		Localizer.ResolveDynamicToTextMesh(GetComponent<TextMesh>(), m_parameters, textId, arguments != null ? arguments() : new object[0]);
	}
}
