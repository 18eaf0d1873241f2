using HarmonyLib;
using System;

namespace TeleportSpots
{
    /// <summary>
    /// While the window holds the keys, the game is told its inputs are cancelled, so typing in the
    /// window doesn't act in the world.
    /// </summary>
    [HarmonyPatch(typeof(TaskManager), "IsCancelInputs")]
    internal static class CancelInputsPatch
    {
        /// <summary>
        /// Only ever forces true; when the window doesn't hold the keys the game's own answer
        /// stands.
        /// </summary>
        private static void Postfix(ref bool __result)
        {
            if (SpotsWindow.HoldsKeys)
            {
                __result = true;
            }
        }
    }

    /// <summary>
    /// After the game reads its input each frame, clears its enter key while the window holds the keys,
    /// and its left click while the mouse is over the window.
    /// </summary>
    [HarmonyPatch(typeof(InputManager), "Update")]
    internal static class InputPatch
    {
        /// <summary>
        /// Looked up once, when the type loads, so a property missing from InputManager throws then
        /// rather than on each frame.
        /// </summary>
        private static readonly Action<InputManager, bool> SetEnterKeyDown = Setter("EnterKeyDown");

        private static readonly Action<InputManager, bool> SetEnterKeyUp = Setter("EnterKeyUp");

        private static readonly Action<InputManager, bool> SetMouse0Down = Setter("IsMouseButton0Down");

        /// <summary>
        /// Runs after the game's Update, so the cleared flags are what later readers see this
        /// frame.
        /// </summary>
        private static void Postfix(InputManager __instance)
        {
            if (SpotsWindow.HoldsKeys)
            {
                SetEnterKeyDown(__instance, false);
                SetEnterKeyUp(__instance, false);
            }
            if (SpotsWindow.IsMouseOver)
            {
                SetMouse0Down(__instance, false);
            }
        }

        /// <summary>
        /// Binds the setter as an open instance delegate with the InputManager passed first, so
        /// each frame calls it without reflection.
        /// </summary>
        private static Action<InputManager, bool> Setter(string property)
        {
            return (Action<InputManager, bool>)Delegate.CreateDelegate(
                typeof(Action<InputManager, bool>),
                AccessTools.PropertySetter(typeof(InputManager), property)
            );
        }
    }
}
