/*
 * Holds a serializable category with an id, a title and a slug. The slug is computed once from the
 * title in the constructor, so later changes to mTitle leave mSlug unchanged.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

[Serializable]
public class Category
{
    public string mId;
    public string mTitle;
    public string mSlug;

    public Category(string id, string title)
    {
        mId = id;
        mTitle = title;
        mSlug = generateSlug(title);
    }

    /// <summary>
    /// Lowercases the phrase, strips accents, and keeps only a-z, digits, whitespace and hyphens.
    /// It then collapses whitespace, cuts to 45 characters and turns the spaces into hyphens, so
    /// "Café Crème!" becomes "cafe-creme". A null phrase throws on ToLower.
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
        // FormD splits each accented letter into its base letter and a combining mark, and the
        // loop drops the mark.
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
}
