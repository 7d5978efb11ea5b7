// Stand-in for the MobileNativePopups plug-in (a phone's native dialog): the dialog is printed and
// stays open until the host answers with one of its button labels; that button's action runs.
using System;
using UnityEngine;

namespace TheNextFlow.UnityPlugins
{
    public static class MobileNativePopups
    {
        static string[] labels;
        static Action[] actions;

        public static void OpenAlertDialog(string title, string message, string cancel)
        {
            OpenAlertDialog(title, message, cancel, null);
        }

        public static void OpenAlertDialog(string title, string message, string cancel, Action onCancel)
        {
            Open(title, message, new[] { cancel }, new[] { onCancel });
        }

        public static void OpenAlertDialog(string title, string message, string accept, string cancel, Action onAccept, Action onCancel)
        {
            Open(title, message, new[] { accept, cancel }, new[] { onAccept, onCancel });
        }

        static void Open(string title, string message, string[] buttons, Action[] buttonActions)
        {
            labels = buttons;
            actions = buttonActions;
            Engine.Log("[dialog] " + title + ": " + message + " [" + string.Join("] [", buttons) + "]");
        }

        /// <summary>The host's part: presses a button of the open dialog. False when there is none.</summary>
        public static bool Answer(string label)
        {
            int i = labels == null ? -1 : Array.IndexOf(labels, label);
            if (i < 0) return false;
            var action = actions[i];
            labels = null;
            actions = null;
            if (action != null) Engine.Guard(action);
            return true;
        }
    }
}
