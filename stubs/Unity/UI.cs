// Stand-in for Unity UI (UnityEngine.UI: Text, Image, Button, Slider, ScrollRect, Scrollbar,
// InputField; Canvas and CanvasGroup; UnityEngine.Events.UnityEvent; the base
// UnityEngine.EventSystems.UIBehaviour) and for Unity UI Extensions' ScrollSnap. Nothing is drawn:
// the components keep what the scripts set; a click is the host invoking Button.onClick, and
// layout is the host's, on Canvas.willRenderCanvases.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();

        /// <summary>Raised before each frame's end, and by ForceUpdateCanvases.</summary>
        public static event WillRenderCanvases willRenderCanvases;

        public static void ForceUpdateCanvases() { willRenderCanvases?.Invoke(); }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { mListeners.Add(call); }

        public void Invoke()
        {
            foreach (var listener in mListeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Text : UIBehaviour
    {
        public string text = "";
    }

    public class Image : UIBehaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
        public float fillAmount = 1f;
    }

    public class Button : UIBehaviour
    {
        public bool interactable = true;

        /// <summary>Each button, clones too, has its own listeners.</summary>
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Slider : UIBehaviour
    {
        public float value;
        public float maxValue = 1f;
    }

    public class ScrollRect : UIBehaviour
    {
        public float horizontalNormalizedPosition;
        public float verticalNormalizedPosition;
    }

    public class Scrollbar : UIBehaviour
    {
        public float size = 0.2f;
    }

    public class InputField : UIBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.UI.Extensions
{
    /// <summary>Snaps the scroll view to its items while enabled.</summary>
    public class ScrollSnap : MonoBehaviour { }
}
