// Stand-in for Unity's UnityEngine.UI (the Unity engine cannot be had here): graphics with colour (images with sprite and
// fill, texts) on RectTransforms, and a Button whose click invokes onClick while it is interactable.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : MonoBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : MaskableGraphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public float fillAmount { get; set; } = 1;
    }

    public class Text : MaskableGraphic
    {
        [field: SerializeField] public string text { get; set; } = "";
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled)
            {
                onClick.Invoke();
            }
        }

        [Serializable]
        public class ButtonClickedEvent
        {
            private List<UnityAction> _calls = new List<UnityAction>();

            public void AddListener(UnityAction call) => _calls.Add(call);

            public void RemoveAllListeners() => _calls.Clear();

            public void Invoke()
            {
                foreach (var call in _calls.ToArray())
                {
                    call();
                }
            }

            // For Instantiate: a new event with the same listeners.
            internal ButtonClickedEvent Copy() => new ButtonClickedEvent { _calls = new List<UnityAction>(_calls) };
        }
    }
}
