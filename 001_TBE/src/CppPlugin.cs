using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads image files for TextureManager in C#: the file is read on a background thread through a
/// ThreadJob, then on the main thread the texture is made and handed to createSprite. A file that
/// cannot be read or decoded is logged and gives no sprite.
/// </summary>
public class CppPlugin
{
    byte[] m_ImageData;

    public CppPlugin(MonoBehaviour owner)
    {
    }

    public IEnumerator LoadImageFromPath(ThreadJob threadJob, TextureManager textureManager, string path)
    {
        m_ImageData = null;
        yield return threadJob.run(() => readImage(path));

        // Textures may only be made on the main thread, where the coroutine resumes.
        Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        if (m_ImageData != null && tex.LoadImage(m_ImageData))
        {
            textureManager.createSprite(tex);
        }
        else
        {
            Debug.LogError("Could not load image " + path);
        }
        m_ImageData = null;
    }

    void readImage(string path)
    {
        try
        {
            m_ImageData = File.ReadAllBytes(path);
        }
        catch (Exception)
        {
            m_ImageData = null;
        }
    }

    public void Destroy()
    {
        m_ImageData = null;
    }
}
