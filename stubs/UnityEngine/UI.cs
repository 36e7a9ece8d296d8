// Stand-in for Unity's UI (UnityEngine.UI: Graphic, Image, Text, InputField, Button, Mask) and the
// pointer events of UnityEngine.EventSystems: data that the game's scripts set and a host reads.
// Not the engine.
namespace UnityEngine.UI
{
    /// <summary>Marks the UI components whose object gets a RectTransform.</summary>
    public interface IUIComponent { }

    public class Graphic : Behaviour, IUIComponent
    {
        public Color color = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        float fill = 1;

        public Sprite sprite;

        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class InputField : Behaviour, IUIComponent
    {
        public string text = "";
    }

    public class Button : Behaviour, IUIComponent
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call) => listeners.Add(call);
            public void Invoke() => listeners.ForEach(l => l());
        }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Mask : Behaviour, IUIComponent { }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
    }

    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
}
