/*
 * Holds one UI tile's title, image and premium tag, filled from a Video record by setVideoData.
 * getSprite asks the TextureManager on the loader object to fetch the video's thumbnail by its
 * slug, and that manager later sets mImage.sprite and mSpriteSet on this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class Thumbnail : MonoBehaviour {
    public Text mTitle;
    public Image mImage;
    public GameObject mPremiumTag;
    public GameObject mPremiumText;
    public bool mSpriteSet = false;
    public GameObject mLoader;
    Video mVideo;
    bool mImageSet = false;

    public void setVideoData ( Video video, GameObject loader )
    {
        mVideo = video;
        setTitle(video.mTitle, true);
        showPremiumTag(video.mPremium);
        mLoader = loader;
    }

    public Video getVideoData()
    {
        return mVideo;
    }

    public void getSprite()
    {
        // mImageSet keeps each tile to a single request, even though the scroller calls this on
        // every scroll change.
        if ( mImageSet == false )
        {
            if ( mLoader != null )
            {
                mLoader.GetComponent<TextureManager>().requestSprite(mVideo.mThumbnailUrl, mVideo.mTitleSlug, gameObject);
                // This is set only after a request is sent, so a call made while mLoader is null
                // leaves the next call free to try again.
                mImageSet = true;
            }
        }
    }

    public void removeSprite()
    {
    }
    
    public void setTitle ( string title, bool toUppercase )
    {
        mTitle.text = toUppercase ? title.ToUpper() : title;
    }

    public void showPremiumTag ( bool show )
    {
        // Only update when showing changed
        if ( mPremiumTag.gameObject.activeSelf != show )
        {
            mPremiumTag.gameObject.SetActive(show);
            mPremiumText.gameObject.SetActive(show);
        }
    }
}
