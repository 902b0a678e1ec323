/*
 * Subclasses ScrollRect with no members of its own, so it behaves exactly like ScrollRect.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRectStoryUp : ScrollRect
{
}
