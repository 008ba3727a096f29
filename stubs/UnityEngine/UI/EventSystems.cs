// Stand-in for Unity's UnityEngine.EventSystems (the Unity engine cannot be had here): pointer handlers and a raycast
// over the UI graphics, topmost (latest in hierarchy order) first.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    // Nothing points or hovers here: the game implements these, nobody calls them.
    public interface IPointerEnterHandler
    {
    }

    public interface IPointerExitHandler
    {
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        // The enabled graphics of active objects whose rect (position ± sizeDelta * lossyScale / 2) holds the point.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            var point = camera.ScreenToWorldPoint(eventData.position);
            var hits = Host.Objects.Where(go => !go._destroyed && go.transform._parent is null)
                .SelectMany(go => go.GetComponentsInChildren<MaskableGraphic>())
                .Where(g => g.enabled && Contains(g.rectTransform, point))
                .Select(g => new RaycastResult { gameObject = g.gameObject });
            raycastResults.AddRange(hits.Reverse());
        }

        private static bool Contains(RectTransform rect, Vector3 point)
        {
            var centre = rect.position;
            var scale = rect.lossyScale;
            return Mathf.Abs(point.x - centre.x) <= rect.sizeDelta.x * Mathf.Abs(scale.x) / 2
                && Mathf.Abs(point.y - centre.y) <= rect.sizeDelta.y * Mathf.Abs(scale.y) / 2;
        }
    }
}
