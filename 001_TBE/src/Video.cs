/*
 * Holds a serializable record of one video: file and preview URLs, type, ambisonic audio settings,
 * premium and purchase flags, and its categories. The constructor gives every field except
 * mTitleSlug a non-null default. generateSlugs must be called after mTitle is set to get the title
 * slug. isInCategory matches against the slugs each Category computed in its own constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

[Serializable]
public class Video
{
    public string mId;
    public string mTitle;
    public string mTitleSlug;
    public string mCategory;
    public string mCategorySlug;
    public string mCategoryId;
    public string mFilename;
    public string mFileUrl;
    public string mVideoType;
    public string mDescription;
    public string mDuration;
    public string mSize;
    public bool mPublished;
    public string mThumbnailUrl;
    public string mAdded;
    public string mUpdated;
    public string mDirectFileUrl;
    public string mPreviewFileUrl;
    public string mDirectPreviewFileUrl;
    public bool mIsAmbisonic;
    public string mSpatialSoundFileUrl;
    public int mSpatialSoundOffsetMS;
    public List<Category> m_Categories;
    public bool mPremium;
    public string mSKU;
    public bool mPurchased;
    public string mImageUrl;

    /// <summary>
    /// Strings default to empty rather than null, so string methods work on a fresh instance;
    /// duration and size start as "00:00" and "0MB".
    /// </summary>
    public Video()
    {
        mId = string.Empty;
        mTitle = string.Empty;
        mCategory = string.Empty;
        mCategorySlug = string.Empty;
        mCategoryId = string.Empty;
        mFilename = string.Empty;
        mFileUrl = string.Empty;
        mVideoType = string.Empty;
        mDescription = string.Empty;
        mDuration = "00:00";
        mSize = "0MB";
        mPublished = false;
        mThumbnailUrl = string.Empty;
        mAdded = string.Empty;
        mUpdated = string.Empty;
        mDirectFileUrl = string.Empty;
        mPreviewFileUrl = string.Empty;
        mDirectPreviewFileUrl = string.Empty;
        mIsAmbisonic = false;
        mSpatialSoundFileUrl = string.Empty;
        mSpatialSoundOffsetMS = 0;
        m_Categories = new List<Category>();
        mPremium = false;
        mSKU = string.Empty;
        mPurchased = false;
        mImageUrl = string.Empty;
    }

    /// <summary>
    /// Produces only the title slug; the category slug fields keep whatever was assigned to them.
    /// </summary>
    public void generateSlugs()
    {
        mTitleSlug = generateSlug(mTitle);
    }

    /// <summary>
    /// Compares each category's slug exactly, with case sensitivity; an empty list returns false.
    /// </summary>
    public bool isInCategory(string categorySlug)
    {
        if (m_Categories.Count > 0)
        {
            foreach (Category category in m_Categories)
            {
                if (category.mSlug.Equals(categorySlug))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same steps as Category's slug, so "Über Café 2" becomes "uber cafe 2" and then
    /// "uber-cafe-2". A null or unset title throws on ToLower.
    /// </summary>
    private string generateSlug(string phrase)
    {
        string slug = RemoveDiacritics(phrase.ToLower());
        slug = Regex.Replace(slug, "[^a-z0-9\\s-]", string.Empty);
        slug = Regex.Replace(slug, "\\s+", " ").Trim();
        slug = slug.Substring(0, slug.Length <= 45 ? slug.Length : 45).Trim();
        slug = Regex.Replace(slug, "\\s", "-");
        return slug.ToLower();
    }

    private static string RemoveDiacritics(string text)
    {
        string decomposed = text.Normalize(NormalizationForm.FormD);
        StringBuilder builder = new StringBuilder();
        foreach (char character in decomposed)
        {
            if (CharUnicodeInfo.GetUnicodeCategory(character) != UnicodeCategory.NonSpacingMark)
            {
                builder.Append(character);
            }
        }
        return builder.ToString().Normalize(NormalizationForm.FormC);
    }

    /// <summary>
    /// Encodes which preview URLs are set: 2 for both, 1 for only mPreviewFileUrl, 0 for only
    /// mDirectPreviewFileUrl, and -1 for neither.
    /// </summary>
    public int hasPreview()
    {
        int result = -1;
        bool hasPreviewUrl = !string.IsNullOrEmpty(mPreviewFileUrl);
        bool hasDirectPreviewUrl = !string.IsNullOrEmpty(mDirectPreviewFileUrl);
        if (hasPreviewUrl && hasDirectPreviewUrl)
        {
            result = 2;
        }
        else if (hasPreviewUrl && !hasDirectPreviewUrl)
        {
            result = 1;
        }
        else if (!hasPreviewUrl && hasDirectPreviewUrl)
        {
            result = 0;
        }
        return result;
    }
}
