/*
 * Holds one image request: its slug, its source URL, the GameObject that will show it, and
 * download and upload flags.
 */
using System.IO;
using UnityEngine;

public class SpriteRequest
{
    public string m_Slug;
    public string m_Url;
    public GameObject m_GameObject;
    public string m_FilePath;
    public bool m_IsDownloading;
    public bool m_IsUploading;

    public SpriteRequest(string slug, string url, GameObject gameObject)
    {
        m_Slug = slug;
        m_Url = url;
        m_GameObject = gameObject;
        // The local file goes under persistentDataPath as images/<slug>.png.
        m_FilePath = Path.Combine(Application.persistentDataPath, "images/" + slug + ".png");
        m_IsDownloading = false;
        m_IsUploading = false;
    }
}
