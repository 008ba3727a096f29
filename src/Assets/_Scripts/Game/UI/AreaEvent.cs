/*
 * Exposes a button-style click event field on a GameObject; nothing here invokes it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets._Scripts.Game.UI
{
    internal class AreaEvent : MonoBehaviour
    {
        public Button.ButtonClickedEvent ClickedEvent;
    }
}
