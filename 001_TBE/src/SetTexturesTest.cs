/*
 * Sets two textures on a material when clicketyClick is called. The textures come from the
 * TextureManager on the "Loader" object, which Start must find before any click.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SetTexturesTest : MonoBehaviour
{
    public Material m_Material;

    private TextureManager m_Manager;

    private void Start()
    {
        m_Manager = GameObject.Find("Loader").GetComponent<TextureManager>();
    }

    public void clicketyClick()
    {
        Texture2D baseTexture = m_Manager.getTexture("premium-video-0001");
        Texture2D overlayTexture = m_Manager.getTexture("premium-video-0002");
        // Each texture goes into its own shader property, one for the base and one for the
        // overlay.
        m_Material.SetTexture("_BaseTexture", baseTexture);
        m_Material.SetTexture("_OverlayTexture", overlayTexture);
    }
}
