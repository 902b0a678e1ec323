using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Queues thumbnail sprite requests by slug and serves one at a time. Each request is downloaded to
/// disk if the file is missing, then loaded into a texture, then wrapped in a sprite and cached.
/// </summary>
public class TextureManager : MonoBehaviour
{
    /// <summary>
    /// m_Requests and m_RequestsOrder must hold the same slugs. Every add and remove here touches
    /// both, and m_RequestsOrder[0] decides which request is served next.
    /// </summary>
    Dictionary<string, SpriteRequest> m_Requests;
    List<string> m_RequestsOrder;
    Dictionary<string, Texture2D> m_Textures;
    Dictionary<string, Sprite> m_Sprites;

    ThreadJob m_ThreadJob;
    CppPlugin m_Plugin;

    [SerializeField]
    SpriteRequest m_CurrentRequest;
    [SerializeField]
    bool m_IsBusy;
    [SerializeField]
    float m_ProcessCountdown;
    [SerializeField]
    List<string> m_RequestNames;

    [Header("Counters")]
    public int m_RequestCount = 0;
    public int m_TextureCount = 0;
    public int m_SpriteCount = 0;

    [Tooltip("This is the time it takes before processing another image")]
    public float m_ProcessFrequency = 0.125f;

    void Awake()
    {
        m_Requests = new Dictionary<string, SpriteRequest>();
        m_RequestsOrder = new List<string>();
        m_Textures = new Dictionary<string, Texture2D>();
        m_Sprites = new Dictionary<string, Sprite>();
        m_RequestNames = new List<string>();

        // The cache folder is created before any request runs, because File.WriteAllBytes does not
        // create missing directories.
        if (!Directory.Exists(Path.Combine(Application.persistentDataPath, "images")))
        {
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "images"));
        }
    }

    void Start()
    {
        m_ThreadJob = new ThreadJob(this);
        m_Plugin = new CppPlugin(this);
    }

    void Update()
    {
        // Only one request is active at a time. m_IsBusy stays true until its sprite is applied or
        // the request is dropped.
        if (m_Requests.Count > 0)
        {
            if (m_IsBusy == false)
            {
                // The countdown runs only while idle and is reset when a request finishes. With
                // 0.125, each new request starts at least 0.125 s after the last one ended.
                m_ProcessCountdown += Time.deltaTime;
                // Enough time passed, let's set up a new request
                if (m_ProcessCountdown > m_ProcessFrequency)
                {
                    m_ProcessCountdown = 0.0f;
                    //Process  The first image in the list
                    if (m_Requests.ContainsKey(m_RequestsOrder[0]))
                    {
                        SpriteRequest value = null;
                        if (m_Requests.TryGetValue(m_RequestsOrder[0], out value))
                        {
                            m_CurrentRequest = value;

                            m_IsBusy = true;
                        }
                    }
                }
            }
            else
            {
                // This branch runs again every frame for the same request: download, then load,
                // then apply. The m_IsDownloading and m_IsUploading flags keep each coroutine from
                // starting twice.
                // Check if the file exists in the textures library
                if ((m_Textures.ContainsKey(m_CurrentRequest.m_Slug) && m_Sprites.ContainsKey(m_CurrentRequest.m_Slug)))
                {
                    // It does? Remove it from the requests
                    Sprite sprite = null;
                    if (m_Sprites.TryGetValue(m_CurrentRequest.m_Slug, out sprite))
                    {
                        if (m_CurrentRequest != null)
                        {
                            // A destroyed target compares equal to null in Unity. The request is
                            // dropped, but its sprite stays cached for later requestSprite calls.
                            if (m_CurrentRequest.m_GameObject != null)
                            {
                                m_CurrentRequest.m_GameObject.GetComponent<Thumbnail>().mImage.sprite = sprite;
                                m_CurrentRequest.m_GameObject.GetComponent<Thumbnail>().mSpriteSet = true;
                                m_Requests.Remove(m_CurrentRequest.m_Slug);
                                m_RequestsOrder.Remove(m_CurrentRequest.m_Slug);
                                m_CurrentRequest = null;
                                m_ProcessCountdown = 0.0f;
                                m_IsBusy = false;
                            } else
                            {
                                // The gameObject has been destroyed, remove the request
                                m_Requests.Remove(m_CurrentRequest.m_Slug);
                                m_RequestsOrder.Remove(m_CurrentRequest.m_Slug);
                                m_CurrentRequest = null;
                                m_ProcessCountdown = 0.0f;
                                m_IsBusy = false;
                            }
                        }
                        else
                        {
                            // The gameObject has been destroyed, remove the request
                            m_Requests.Remove(m_CurrentRequest.m_Slug);
                            m_RequestsOrder.Remove(m_CurrentRequest.m_Slug);
                            m_CurrentRequest = null;
                            m_ProcessCountdown = 0.0f;
                            m_IsBusy = false;
                        }
                    }
                }
                else if (File.Exists(m_CurrentRequest.m_FilePath))
                {
                    if (!m_Textures.ContainsKey(m_CurrentRequest.m_Slug) && !m_Sprites.ContainsKey(m_CurrentRequest.m_Slug))
                    {
                        if (m_CurrentRequest.m_IsUploading == false)
                        {
                            m_CurrentRequest.m_IsUploading = true;

                            // We have to load it, do it!
                            StartCoroutine(loadImageInternalPluginCpp());
                        }
                    }
                }
                else
                {
                    if (m_CurrentRequest.m_IsDownloading == false)
                    {
                        m_CurrentRequest.m_IsDownloading = true;

                        // The file doesn't exist, download it!
                        StartCoroutine(downloadImage());
                    }
                }
            }
        }
        // These mirror the collection sizes for viewing in the inspector.
        m_RequestCount = m_Requests.Count;
        m_TextureCount = m_Textures.Count;
        m_SpriteCount = m_Sprites.Count;
    }

    void OnDestroy()
    {
        if (m_Plugin != null)
        {
            m_Plugin.Destroy();
        }
    }

    void applySprite(string slug, GameObject gameObject)
    {
        // The file exists, set it and remove the request!
        Sprite sprite = null;
        if (m_Sprites.TryGetValue(slug, out sprite) && gameObject != null)
        {
            // We got it asynchronously and now we're done with it
            gameObject.GetComponent<Thumbnail>().mImage.sprite = sprite;
            gameObject.GetComponent<Thumbnail>().mSpriteSet = true;
        }
    }

    /// <summary>
    /// A cached sprite is applied at once without queuing. A second request for a slug that is
    /// already pending is ignored, so only the first gameObject gets the sprite.
    /// </summary>
    public void requestSprite(string url, string slug, GameObject gameObject)
    {
        // If we already downloaded the file, use it
        if (m_Sprites.ContainsKey(slug))
        {
            applySprite(slug, gameObject);
        } else
        {
            // Otherwise add the request to our queue.
            if (m_Requests.ContainsKey(slug) == false)
            {
                m_Requests.Add(slug, new SpriteRequest(slug, url, gameObject));
                m_RequestsOrder.Add(slug);
            }
        }
    }
    /// <summary>
    /// Returns null until the sprite for this slug has been created.
    /// </summary>
    public Sprite getSprite(string slug)
    {
        if (m_Sprites.ContainsKey(slug))
        {
            Sprite value = null;
            if (m_Sprites.TryGetValue(slug, out value))
            {
                return value;
            }
        }
        return null;
    }

    /// <summary>
    /// An unknown slug is a no-op.
    /// </summary>
    public void cancelRequest(string slug)
    {
        // Cancel the request for this URL if it exists
        if (m_Requests.ContainsKey(slug))
        {
            m_Requests.Remove(slug);
            m_RequestsOrder.Remove(slug);
        }
    }

    /// <summary>
    /// Files the texture under m_CurrentRequest's slug, so this must run while that request is
    /// current. The sprite has a centre pivot at 100 pixels per unit: a 256x144 texture becomes
    /// 2.56 x 1.44 units.
    /// </summary>
    public void createSprite(Texture2D tex)
    {
        // Add the downloaded file to the dictionary.
        if (!m_Textures.ContainsKey(m_CurrentRequest.m_Slug))
        {
            m_Textures.Add(m_CurrentRequest.m_Slug, tex);
        }
        tex.wrapMode = TextureWrapMode.Clamp;

        // Add a sprite if we don't have one yet
        if (!m_Sprites.ContainsKey(m_CurrentRequest.m_Slug))
        {
            Rect rec = new Rect(0, 0, tex.width, tex.height);
            Sprite spriteToUse = Sprite.Create(tex, rec, new Vector2(0.5f, 0.5f), 100);
            m_Sprites.Add(m_CurrentRequest.m_Slug, spriteToUse);
        }

        // To save some more memory (seems makes little difference)
        Resources.UnloadUnusedAssets();

        // Clearing this flag is left harmless by the dictionary checks in Update, which skip
        // reloading once the slug is cached.
        m_CurrentRequest.m_IsUploading = false;
    }

    /// <summary>
    /// Writes the response to m_FilePath, so on a later frame File.Exists succeeds and Update moves
    /// on to loading. A failed or empty download drops the request, so the queue moves on.
    /// </summary>
    IEnumerator downloadImage()
    {
        var www = new WWW(m_CurrentRequest.m_Url);
        yield return www;
        if (www.isDone && string.IsNullOrEmpty(www.error) && www.bytesDownloaded > 0)
        {
            // The file has downloaded, write it to disk
            File.WriteAllBytes(m_CurrentRequest.m_FilePath, www.bytes);
            www.Dispose();

            m_CurrentRequest.m_IsDownloading = false;
            yield return null;
        }
        else
        {
            www.Dispose();
            m_Requests.Remove(m_CurrentRequest.m_Slug);
            m_RequestsOrder.Remove(m_CurrentRequest.m_Slug);
            m_CurrentRequest = null;
            m_ProcessCountdown = 0.0f;
            m_IsBusy = false;
        }
    }

    IEnumerator loadImageInternalPluginCpp()
    {
        yield return m_Plugin.LoadImageFromPath(m_ThreadJob, this, m_CurrentRequest.m_FilePath);
    }
    IEnumerator loadImageInternalUnity()
    {
        if (m_CurrentRequest != null)
        {
            var www = new WWW("file:///" + m_CurrentRequest.m_FilePath);
            yield return www;
            // LoadImageIntoTexture resizes the texture to the image, so the 2x2 size is only a
            // placeholder.
            var tex = new Texture2D(2, 2, TextureFormat.RGBA32, true);
            www.LoadImageIntoTexture(tex);
            yield return new WaitForEndOfFrame();
            createSprite(tex);
            yield return new WaitForEndOfFrame();
        }
    }

    public Texture2D getTexture(string slug)
    {
        Texture2D tex = null;
        m_Textures.TryGetValue(slug, out tex);
        return tex;
    }
}
