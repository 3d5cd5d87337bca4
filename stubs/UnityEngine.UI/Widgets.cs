// Stand-in for uGUI controls (UnityEngine.UI): Selectable, Button, InputField, ScrollRect, Canvas.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        public bool IsInteractable() => interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
        // 入力は host の type が text に入れる: フォーカスはない
        public void ActivateInputField() { }
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// Plain fields: setting the position moves no content, unlike Unity's ScrollRect, whose
        /// position is a property that moves it.
        /// </summary>
        public float verticalNormalizedPosition;
        public float decelerationRate;
    }

    public class Canvas : Behaviour
    {
        public string sortingLayerName;
    }
}
