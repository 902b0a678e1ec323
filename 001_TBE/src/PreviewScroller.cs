/*
 * Makes the lower darken overlay transparent whenever this scroller is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreviewScroller : MonoBehaviour
{
	/// <summary>
	/// Transparent white, shared by all instances.
	/// </summary>
	private static Color m_Color = new Color (1, 1, 1, 0);
	public Image m_LowerDarkenedArea;

	void OnDisable()
	{
		m_LowerDarkenedArea.color = m_Color;
	}
}
