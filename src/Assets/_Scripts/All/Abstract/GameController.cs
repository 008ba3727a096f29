/*
 * Fixes the start-up order for a game scene: Awake runs the plugin, game, button and selectable
 * initialisers in that order, and Start later calls GameStart, so subclasses supply only the
 * steps.
 */
using UnityEngine;

namespace Assets._Scripts.All.Abstract
{
    public abstract class GameController : MonoBehaviour
    {
        private void Awake()
        {
            PlaginInitor();
            GameInitor();
            ButtonInitor();
            SelectebleInit();
        }

        private void Start()
        {
            GameStart();
        }

        protected abstract void PlaginInitor();
        protected abstract void GameInitor();
        protected abstract void ButtonInitor();
        protected abstract void SelectebleInit();
        protected abstract void GameStart();
        protected abstract void GameCompleat();
        public abstract void GameEnable(bool enable);
    }
}
