/*
 * Nudges the menu's RectTransform along local x in 5-unit steps and shows the new x in a text
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuMove : MonoBehaviour
{
    public Text m_PositionText;

    RectTransform m_MenuPosition;

    // Start is called before the first frame update
    void Start()
    {
        m_MenuPosition = GetComponent<RectTransform>();
    }

    public void move(int dir)
    {
        // Any dir above zero moves right; zero or below moves left, so an x of 10 becomes 15 or 5.
        float amount = (dir > 0) ? 5.0f : -5.0f;

        m_MenuPosition.localPosition = new Vector3(m_MenuPosition.localPosition.x + amount, m_MenuPosition.localPosition.y, m_MenuPosition.localPosition.z);
        m_PositionText.text = m_MenuPosition.localPosition.x.ToString();
    }
}
