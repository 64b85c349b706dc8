// Plain stand-in for Unity's UI (UnityEngine.UI): only the members the game's scripts call.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Any pointer button clicks here, whereas Unity's Button reacts only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && interactable) onClick.Invoke(); }
    }

    public class Slider : Selectable
    {
        float current;
        public float value { get => current; set => current = Mathf.Clamp01(value); }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }

    public class GridLayoutGroup : Behaviour
    {
        public int constraintCount;
        public Vector2 cellSize = new Vector2(100, 100);
    }
}
