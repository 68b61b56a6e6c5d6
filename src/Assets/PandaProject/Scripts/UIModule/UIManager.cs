/*
 * Singleton holding references to the main UI, the level and hint canvases, and the UI effect
 * manager.
 */
using UnityEngine;
using EvnoLor;
using Lab5Games;
using EvnoLor.Player.Events;

namespace EvnoLor.UI
{
    public class UIManager : Singleton<UIManager>
    {
        public MainUI mainUI;

        public Canvas levelDisplayer;

        public Canvas hintDisplayer;

        public UIEffectManager uiEffects;
    }
}
