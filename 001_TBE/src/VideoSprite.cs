/*
 * Holds a serializable record that ties a file name and a slug to the GameObject showing its
 * image.
 */
using System;
using UnityEngine;

[Serializable]
public class VideoSprite
{
    public string mFilename;
    public string mSlug;
    public GameObject mImage;

    public VideoSprite(string filename, string slug, GameObject image)
    {
        mFilename = filename;
        mSlug = slug;
        mImage = image;
    }
}
