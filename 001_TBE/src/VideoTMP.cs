/*
 * Holds a serializable video record for menus. The title constructor derives every field from the
 * title string. The parameterless constructor leaves every text field empty and every number at
 * zero.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

[Serializable]
public class VideoTMP
{
    public string mTitle;
    public string mSlug;
    public string mDescription;
    public int mLength;
    public int mSize;
    public string mMainImage;
    public string mThumbImage;
    public string mVideo;
    public bool mIsPremium;
    public bool mIsBought;

    public VideoTMP()
    {
        mTitle = string.Empty;
        mSlug = string.Empty;
        mDescription = string.Empty;
        mLength = 0;
        mSize = 0;
        mMainImage = string.Empty;
        mThumbImage = string.Empty;
        mVideo = string.Empty;
        mIsPremium = false;
        mIsBought = false;
    }

    public VideoTMP(string title)
    {
        mTitle = title;
        mSlug = generateSlug(title);
        mDescription = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Morbi consequat, ex quis porta blandit, odio nibh lacinia arcu, sed tempor massa dui et ligula. Integer iaculis urna vitae luctus vehicula. Morbi tristique ante ac accumsan ultricies. Vivamus at ante vitae dui vehicula posuere. Nam mauris libero, vehicula ut consequat et, dictum eget enim. Donec at congue turpis. Quisque ornare eros eu ipsum suscipit euismod. Integer ut mi mi. Suspendisse felis turpis, laoreet ut nisi et, pharetra tincidunt est. Mauris posuere interdum commodo. Integer euismod odio eu ante iaculis, ut efficitur neque scelerisque. Aliquam posuere aliquet justo a pharetra. Suspendisse dictum tellus eget mauris mollis ultrices.";
        // Length is the title's character count and size is six times that. Premium is set for
        // titles of even length, so "Ocean" (5) gets size 30 and is not premium.
        mLength = title.Length;
        mSize = mLength * 6;
        // The title is URL-escaped before it goes into the image query strings, so spaces and
        // symbols in it stay valid.
        mMainImage = "http://fpoimg.com/424x264?text=" + WWW.EscapeURL(mTitle) + "&bg_color=000000&text_color=a1a1a1";
        mThumbImage = "http://fpoimg.com/160x96?text=" + WWW.EscapeURL(mTitle) + "&bg_color=000000&text_color=2e2e2e";
        mVideo = "http://203.0.113.10/index.php/s/SHARE_ID_PLACEHOLDER/download";
        mIsPremium = mLength % 2 == 0;
        mIsBought = false;
    }

    /// <summary>
    /// Unlike Video's slug, this keeps accents and most punctuation and removes only periods,
    /// commas and apostrophes, after truncating to 45 characters. For example, "Hello, World."
    /// becomes "hello,-world." and then "hello-world", so the result can be shorter than 45
    /// characters.
    /// </summary>
    private string generateSlug(string phrase)
    {
        string slug = phrase.ToLower();
        slug = Regex.Replace(slug, "\\s+", " ").Trim();
        slug = slug.Substring(0, slug.Length <= 45 ? slug.Length : 45).Trim();
        slug = Regex.Replace(slug, "\\s", "-");
        slug = slug.Replace(".", string.Empty);
        slug = slug.Replace(",", string.Empty);
        slug = slug.Replace("'", string.Empty);
        return slug;
    }
}
