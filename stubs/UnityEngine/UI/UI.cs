// Stand-in for UnityEngine.UI (plain, headless): Graphic, Image, Text, Selectable,
// Button and InputField as plain components holding their state. Nothing is drawn; the start reads
// active Texts and Buttons and delivers clicks through the EventSystems handler interfaces.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        private Sprite m_Sprite;
        private float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp(value, 0f, 1f); }
    }

    public class Text : Graphic
    {
        private string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // Active in the hierarchy, enabled and interactable.
        public virtual bool IsInteractable() => m_Interactable && enabled && gameObject.activeInHierarchy;

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        // Not copied by Instantiate: every copy gets its own, empty event.
        [NonSerialized] private ButtonClickedEvent m_OnClick;
        public ButtonClickedEvent onClick { get => m_OnClick ??= new ButtonClickedEvent(); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        private string m_Text = "";
        [NonSerialized] private SubmitEvent m_OnEndEdit;
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit ??= new SubmitEvent(); }
    }
}
