// Stand-in for uGUI controls (UnityEngine.UI): Selectable, Button, InputField, ScrollRect, Canvas.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        public virtual bool IsInteractable() => interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
        public bool isFocused { get; private set; }

        public void ActivateInputField() { isFocused = true; }
    }

    public class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition;
        public float decelerationRate = 0.135f;
    }

    public class Canvas : Behaviour
    {
        public string sortingLayerName = "Default";
    }
}
