using UnityEngine;

/// <summary>
/// What a text mesh was laid out with in its scene: its character size and the length of the text
/// it was made for. A longer text is fitted into the same room by shrinking the characters; since a
/// text fills its room in both width and lines, the size shrinks by the square root of the ratio.
/// </summary>
public class TextMeshParameters
{
	private float m_characterSize;

	private int m_length;

	public TextMeshParameters(TextMesh mesh)
	{
		m_characterSize = mesh.characterSize;
		m_length = mesh.text.Length;
	}

	/// <summary>
	/// A mesh made with no text keeps its size for any text.
	/// </summary>
	public void Fit(TextMesh mesh, string text)
	{
		if (m_length > 0 && text.Length > m_length)
		{
			mesh.characterSize = m_characterSize * Mathf.Sqrt((float)m_length / text.Length);
		}
		else
		{
			mesh.characterSize = m_characterSize;
		}
	}
}
