/*
 * Fades and enables the thumbnail tiles of a horizontal scroll view whenever it moves. It derives
 * a fractional index x from the content's width and local x offset, then picks a six-tile window
 * from it. Each tile in the window gets an alpha and has its sprite requested. Finally, the arrow
 * buttons are shown or hidden depending on what lies past each end.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThumbnailScroller : MonoBehaviour {
    public GameObject mThumbnailParent;
    public GameObject mButtonLeft;
    public GameObject mButtonRight;
	
    public void scrollOnValueChanged(Vector2 pos)
    {
        int childCount = mThumbnailParent.transform.childCount;
        float parentWidth = mThumbnailParent.GetComponent<RectTransform>().rect.width;
        float parentOffset = mThumbnailParent.transform.localPosition.x;
        // With a width of 1056 and an offset of 0, x = (1056 - 0 - 528) / 176 = 3.
        float x = (parentWidth - parentOffset - 528) / 176;


        int first = (int)Mathf.Abs(Mathf.Round(x));
        int second = first + 5;
        // first rounds x, while lerp is its fraction truncated toward zero. So x = 3.4 gives first
        // 3 and lerp 0.4, and x = 3.6 gives first 4 and lerp 0.6.
        float lerp = x - (int)x;
        

        int i = 0; int j = 0;
        foreach (Transform child in mThumbnailParent.transform)
        {
            float alpha = 0.0f;
            if (i >= first && i <= second)
            {
                // For x = 3.4, tile 3 gets 0, tile 4 gets 0.6, tile 8 gets 0.4 and the rest get 1.
                // For x = 3.6, tile 4 gets 0.4, tile 8 gets 0.6 and tile 9 gets 0.
                if (lerp < 0.5f)
                {
                    if (i == first)
                    {
                        alpha = 0.0f;
                    }
                    else if (i == first + 1)
                    {
                        alpha = 1.0f - lerp;
                    }
                    else if (i == second)
                    {
                        alpha = lerp;
                    }
                    else
                    {
                        alpha = 1.0f;
                    }
                }
                else if (lerp >= 0.5f)
                {
                    if (i == first)
                    {
                        alpha = lerp > 0.0f ? 1.0f - lerp : 0.0f;
                    }
                    else if (i == second - 1)
                    {
                        alpha = lerp > 0.0f ? lerp : 0.0f;
                    }
                    else if (i == second)
                    {
                        alpha = 0.0f;
                    }
                    else
                    {
                        alpha = 1.0f;
                    }
                }
                child.gameObject.GetComponent<Thumbnail>().getSprite();
            }

            // Tiles outside the window keep alpha 0, and only tiles at 0.9 or above take clicks
            // and raycasts.
            if (alpha >= 0.0f && alpha < 0.9f)
            {
                child.gameObject.GetComponent<CanvasGroup>().interactable = false;
                child.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
            else if (alpha >= 0.9f)
            {
                child.gameObject.GetComponent<CanvasGroup>().interactable = true;
                child.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
            child.gameObject.GetComponent<CanvasGroup>().alpha = alpha; i++;
            if(!child.name.Equals("emptyThumbnail")){j++;}
        }
        if (first > 0)
        {
            mButtonLeft.gameObject.SetActive(true);
        }
        else
        {
            mButtonLeft.gameObject.SetActive(false);
        }
        // j counts the tiles not named emptyThumbnail, so the right arrow stays visible while
        // second is at most j.
        if (second < j+1)
        {
            mButtonRight.gameObject.SetActive(true);
        }
        else
        {
            mButtonRight.gameObject.SetActive(false);
        }

    }
}  
