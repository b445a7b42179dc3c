/*
 * Adds an alarm to the game's chronometers as a BepInEx plugin. Awake binds the settings, loads
 * the bell recordings, applies every Harmony patch nested here and adds the AlarmScheduler; if
 * that fails, the plugin disables itself and removes its patches. The patches attach a
 * ChronometerAlarm to each loaded clock, let it take the clock's alternate action, make nailed
 * clocks targetable, silence the scroll axis while editing, and rewrite the look and hold prompts.
 * Static state is shared between them: the config entries, the pointer aimed at a clock and the
 * alarm Store. The Store is reset before a save loads or a new game starts, filled from modData
 * after mod data loads, and written back when the game saves.
 */
using System;
using System.ComponentModel;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace AlarmClock
{
    internal enum AlarmOutcome { None, Fire, Skip }
    /// <summary>
    /// The Description texts give each sound a readable label; the "Alarm sound" setting picks one,
    /// with WarmClock as the default.
    /// </summary>
    internal enum AlarmSound
    {
        [Description("Original Sailwind bell")]
        OriginalBell,
        [Description("Warm mechanical clock")]
        WarmClock,
        [Description("Bright twin-bell clock")]
        BrightClock
    }

    /// <summary>
    /// Id is the plugin GUID, the Harmony id and the modData key, so changing it loses alarms that
    /// are already saved.
    /// </summary>
    [BepInPlugin(Id, "Alarm Clock", "0.3.0")]
    public sealed class Plugin : BaseUnityPlugin
    {
        public const string Id = "com.mellavex.sailwind.alarmclock";
        /// <summary>
        /// LookPromptPatch finds a leftover prompt by checking that the text ends with this
        /// constant, so writing and clearing must both use it.
        /// </summary>
        private const string StopPrompt = "stop alarm";

        private static ConfigEntry<KeyboardShortcut> modifier;
        private static ConfigEntry<float> ringRange, ringDuration, volume;
        private static ConfigEntry<AlarmSound> sound;
        private static ConfigEntry<int> bellTone;
        private static ConfigEntry<bool> controlsTooltip;
        private static string controlsTooltipText;
        /// <summary>
        /// Set by PointerTargetPatch whenever a pointer's raycast targets a clock, and cleared only
        /// by that same pointer, so it is null when no pointer is on a clock.
        /// </summary>
        private static GoPointer alarmPointer;
        private Harmony harmony;

        internal static ManualLogSource Log { get; private set; }
        /// <summary>
        /// One store per game process; it is reset before each load and each new game instead of
        /// being replaced.
        /// </summary>
        internal static AlarmStore Store { get; } = new AlarmStore();

        internal static float RingRange => ringRange.Value;
        internal static float RingDuration => ringDuration.Value;
        internal static float Volume => volume.Value;
        internal static AlarmSound Sound => sound.Value;
        internal static int BellTone => bellTone.Value;
        internal static bool ControlsTooltip => controlsTooltip.Value;
        internal static string ControlsTooltipText => controlsTooltipText;

        /// <summary>
        /// Reads the pointer's target field on each call, so the result follows the latest raycast,
        /// and a different clock from the one targeted gives false.
        /// </summary>
        internal static bool PointsAt(ShipItemClock clock)
        {
            return clock != null && alarmPointer != null && PointerAccess.PointedAt(alarmPointer) == clock;
        }

        /// <summary>
        /// Needs the main key and every listed modifier held, and ignores any other keys. A
        /// shortcut whose main key is None never counts as held. With the default Z, this is true
        /// whenever Z is down.
        /// </summary>
        internal static bool ModifierHeld()
        {
            KeyboardShortcut key = modifier.Value;
            if (key.MainKey == KeyCode.None || !Input.GetKey(key.MainKey)) return false;
            foreach (KeyCode modifierKey in key.Modifiers)
                if (!Input.GetKey(modifierKey)) return false;
            return true;
        }

        private void Awake()
        {
            // Log is assigned first so that Guard and the failure handler below can write to it.
            Log = Logger;
            modifier = Config.Bind("Controls", "Alarm modifier",
                new KeyboardShortcut(KeyCode.Z),
                "Hold this key while holding or looking at a chronometer. Scroll to set the alarm time and press R to switch the alarm on or off.");
            // The tooltip text is built now and rebuilt whenever the shortcut changes, so it
            // always names the current key.
            UpdateControlsTooltipText();
            modifier.SettingChanged += delegate { UpdateControlsTooltipText(); };
            ringRange = Config.Bind("Alarm", "Ring range", 25f,
                new ConfigDescription("How close the chronometer must be, in meters, for its alarm to ring and wake you.",
                    new AcceptableValueRange<float>(5f, 100f)));
            ringDuration = Config.Bind("Alarm", "Ring duration", 5f,
                new ConfigDescription("How many real seconds an alarm rings before it stops by itself. A recorded clock then winds down for a few seconds.",
                    new AcceptableValueRange<float>(1f, 60f)));
            volume = Config.Bind("Alarm", "Volume", 0.3f,
                new ConfigDescription("Alarm bell volume.", new AcceptableValueRange<float>(0f, 1f)));
            sound = Config.Bind("Alarm", "Alarm sound", AlarmSound.WarmClock,
                "Which bell rings. A change applies from the next alarm.");
            bellTone = Config.Bind("Alarm", "Bell tone", AlarmSounds.NeutralTone,
                new ConfigDescription("Lower values sound deeper and heavier, higher values brighter and smaller. 50 is each sound's natural tone.",
                    new AcceptableValueRange<int>(0, 100)));
            controlsTooltip = Config.Bind("Display", "Show controls tooltip", true,
                "While you hold the alarm modifier and look at a chronometer, show how to set the alarm below it. The alarm time is always shown.");
            // Recordings are read from a "sounds" folder next to the plugin's own DLL.
            AlarmRinger.LoadRecordings(Path.Combine(Path.GetDirectoryName(Info.Location), "sounds"));
            // If patching or adding the scheduler throws, the plugin is disabled and any patches
            // already applied are removed, so the game is not left partly patched.
            try
            {
                harmony = new Harmony(Id);
                harmony.PatchAll(typeof(Plugin).Assembly);
                // The scheduler goes on the plugin's own GameObject and is added only after all
                // patches apply.
                gameObject.AddComponent<AlarmScheduler>();
                Logger.LogInfo("Alarm Clock loaded.");
            }
            catch (Exception error)
            {
                enabled = false;
                try
                {
                    // harmony is still null if the Harmony constructor itself threw.
                    harmony?.UnpatchSelf();
                }
                catch (Exception cleanupError)
                {
                    Logger.LogError("Alarm Clock could not remove its partial patches: " + cleanupError);
                }
                Logger.LogError("Alarm Clock disabled after initialization failed. Check game and mod compatibility: " + error);
            }
        }

        /// <summary>
        /// The shortcut's string form appears twice, once for scrolling and once for the on/off
        /// toggle.
        /// </summary>
        private static void UpdateControlsTooltipText()
        {
            string key = modifier.Value.ToString();
            controlsTooltipText = "hold " + key + " and scroll to set the alarm, " + key + " and R to switch it on or off";
        }

        // An exception inside a Harmony postfix propagates into the game's
        // own call, so every patch body runs through here instead.
        private static void Guard(string patch, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Log.LogError("Alarm Clock " + patch + " failed: " + e);
            }
        }

        /// <summary>
        /// False for a null item or an item without an alarm component.
        /// </summary>
        private static bool Ringing(Component item)
        {
            ChronometerAlarm alarm = item == null ? null : item.GetComponent<ChronometerAlarm>();
            return alarm != null && alarm.Ringer.IsRinging;
        }

        // Every clock gets its alarm when it loads.
        [HarmonyPatch(typeof(ShipItem), nameof(ShipItem.OnLoad))]
        private static class AttachPatch
        {
            /// <summary>
            /// Runs for every ShipItem but acts only on clocks. The component check keeps a
            /// repeated OnLoad from adding a second alarm.
            /// </summary>
            private static void Postfix(ShipItem __instance) { Guard("attach", () =>
            {
                if (__instance is ShipItemClock && __instance.GetComponent<ChronometerAlarm>() == null)
                    __instance.gameObject.AddComponent<ChronometerAlarm>();
            }); }
        }

        // The alarm may take over the clock's alternate action.
        [HarmonyPatch(typeof(ShipItemClock), nameof(ShipItemClock.OnAltActivate), new Type[0])]
        private static class AltActivatePatch
        {
            /// <summary>
            /// Returning false skips the game's own alternate action. If Guard catches an
            /// exception, consumed stays false and the game's action runs as usual.
            /// </summary>
            private static bool Prefix(ShipItemClock __instance)
            {
                bool consumed = false;
                Guard("alt action", () =>
                {
                    ChronometerAlarm alarm = __instance.GetComponent<ChronometerAlarm>();
                    consumed = alarm != null && alarm.OnAltActivate();
                });
                return !consumed;
            }
        }

        // GoPointer's private raycast state.
        private static class PointerAccess
        {
            /// <summary>
            /// These accessors are looked up by the game's private field names, so they depend on
            /// those names staying the same.
            /// </summary>
            public static readonly AccessTools.FieldRef<GoPointer, RaycastHit> Hit =
                AccessTools.FieldRefAccess<GoPointer, RaycastHit>("hit");
            public static readonly AccessTools.FieldRef<GoPointer, GoPointerButton> PointedAt =
                AccessTools.FieldRefAccess<GoPointer, GoPointerButton>("pointedAtButton");
            public static readonly AccessTools.FieldRef<GoPointer, float> LookDistance =
                AccessTools.FieldRefAccess<GoPointer, float>("currentLookDistance");
        }

        [HarmonyPatch(typeof(GoPointer), nameof(GoPointer.DoRaycast))]
        private static class PointerTargetPatch
        {
            private static void Postfix(GoPointer __instance)
            {
                Guard("pointer target", () =>
                {
                    // While the menu cursor is in a cursor menu it stops being the alarm pointer,
                    // so a clock behind the menu is not treated as pointed at.
                    if (__instance.type == GoPointer.PointerType.MenuCursor && GameState.inCursorMenu)
                    {
                        if (alarmPointer == __instance) alarmPointer = null;
                        return;
                    }

                    // Runs before pointedAtButton is read, so a nailed clock that it injects is
                    // tracked in the same raycast.
                    TargetNailedClock(__instance);

                    GoPointerButton pointed = PointerAccess.PointedAt(__instance);
                    // A pointer that moves off a clock clears alarmPointer only if it is the
                    // tracked one, so another pointer cannot release it.
                    if (pointed is ShipItemClock)
                        alarmPointer = __instance;
                    else if (alarmPointer == __instance)
                        alarmPointer = null;
                });
            }

            private static void TargetNailedClock(GoPointer __instance)
            {
                // With an empty hand and nothing else pointed at, a nailed
                // clock under the raycast hit becomes the pointer's target.
                if (PointerAccess.PointedAt(__instance) != null) return;
                if (__instance.GetHeldItem() != null) return;
                // No injection while the player is sleeping, in bed, or using the boat camera.
                if (GameState.sleeping || GameState.inBed != null || BoatCamera.on) return;

                RaycastHit hit = PointerAccess.Hit(__instance);
                Collider target = hit.collider;
                if (target == null) return;
                // A subcollider belongs to its parent's item collider. If the parent has no
                // Collider, target becomes null and the next check returns.
                if (target.CompareTag("ItemSubcollider"))
                    target = target.transform.parent.GetComponent<Collider>();

                ShipItemClock clock = target == null ? null : target.GetComponent<ShipItemClock>();
                // Loose or unclickable clocks are left to the game's own targeting.
                if (clock == null || !clock.nailed || clock.unclickable) return;

                // Sets the target, calls the clock's Look and stores the hit distance, mirroring a
                // normal hit so the rest of the pointer logic sees a proper target.
                PointerAccess.PointedAt(__instance) = clock;
                clock.Look(__instance);
                PointerAccess.LookDistance(__instance) = hit.distance;
            }
        }

        // While setting, the scroll wheel sets the alarm, not the camera distance.
        [HarmonyPatch(typeof(GameInput), nameof(GameInput.GetScrollAxis))]
        private static class ScrollPatch
        {
            private static void Postfix(ref float __result)
            {
                // Every caller of GetScrollAxis sees no scroll while an alarm is being edited.
                if (ChronometerAlarm.EditingNow) __result = 0f;
            }
        }

        // Lets the clock's alarm adjust the look text.
        [HarmonyPatch(typeof(ShipItem), nameof(ShipItem.UpdateLookText))]
        private static class LookTextPatch
        {
            private static void Postfix(ShipItem __instance)
            {
                if (!(__instance is ShipItemClock)) return;
                Guard("look text", () =>
                {
                    __instance.GetComponent<ChronometerAlarm>()?.ApplyLookText();
                });
            }
        }

        // LookUI's private text meshes, pointer and icon methods.
        private static class LookUiAccess
        {
            public static readonly AccessTools.FieldRef<LookUI, TextMesh> ControlsText =
                AccessTools.FieldRefAccess<LookUI, TextMesh>("controlsText");
            public static readonly AccessTools.FieldRef<LookUI, TextMesh> TooltipText =
                AccessTools.FieldRefAccess<LookUI, TextMesh>("hintText");
            public static readonly AccessTools.FieldRef<LookUI, GoPointer> Pointer =
                AccessTools.FieldRefAccess<LookUI, GoPointer>("pointer");
            public static readonly Action<LookUI> ShowRicon =
                AccessTools.MethodDelegate<Action<LookUI>>(AccessTools.Method(typeof(LookUI), "ShowRicon"));
            public static readonly Action<LookUI> HideIcons =
                AccessTools.MethodDelegate<Action<LookUI>>(AccessTools.Method(typeof(LookUI), "HideIcons"));
        }

        // Shows the alarm tooltip for a looked-at clock and, while it rings,
        // a stop prompt; a stale stop prompt is cleared again.
        [HarmonyPatch(typeof(LookUI), nameof(LookUI.ShowLookText))]
        private static class LookPromptPatch
        {
            private static void Postfix(LookUI __instance, GoPointerButton button)
            {
                Guard("look prompt", () =>
                {
                    ShipItemClock clock = button as ShipItemClock;
                    if (clock == null) return;

                    // A null tooltip keeps the game's hint text.
                    string tooltip = clock.GetComponent<ChronometerAlarm>()?.Tooltip();
                    if (tooltip != null)
                        LookUiAccess.TooltipText(__instance).text = tooltip;

                    // With controls text off in the settings, only the tooltip change above
                    // applies.
                    if (!Settings.controlsTextEnabled) return;

                    TextMesh text = LookUiAccess.ControlsText(__instance);
                    GoPointer pointer = LookUiAccess.Pointer(__instance);
                    // Prompts for an empty hand only: a pointer must exist and hold nothing.
                    bool heldPrompt = pointer != null && pointer.GetHeldItem() == null;

                    if (Ringing(button) && heldPrompt)
                    {
                        // A loose clock keeps the first line of the game's controls text (its own
                        // prompt) and gets the stop prompt below it. For example, "A\nB" becomes
                        // "A\nstop alarm". A nailed clock gets an empty first line.
                        string pickup = clock.nailed ? "" : text.text.Split('\n')[0];
                        LookUiAccess.ShowRicon(__instance);
                        text.text = pickup + "\n" + StopPrompt;
                    }
                    else if ((clock.nailed && heldPrompt) || text.text.EndsWith("\n" + StopPrompt))
                    {
                        LookUiAccess.HideIcons(__instance);
                        text.text = "";
                    }
                });
            }
        }

        // Shows the stop prompt while a ringing clock is held.
        [HarmonyPatch(typeof(LookUI), nameof(LookUI.ShowHoldText))]
        private static class HoldPromptPatch
        {
            private static void Postfix(LookUI __instance, PickupableItem item)
            {
                Guard("hold prompt", () =>
                {
                    // Changes nothing unless controls text is enabled and the held item's alarm is
                    // ringing.
                    if (!Settings.controlsTextEnabled || !Ringing(item)) return;
                    LookUiAccess.ShowRicon(__instance);
                    LookUiAccess.ControlsText(__instance).text = StopPrompt;
                });
            }
        }

        // With no alarms the entry is removed from the save.
        [HarmonyPatch(typeof(SaveLoadManager), nameof(SaveLoadManager.SaveModData))]
        private static class SavePatch
        {
            private static void Postfix()
            {
                Guard("save", () =>
                {
                    // While the store is not writable, the existing modData entry stays as it is,
                    // which matches the load warning that unreadable alarms stay in the save.
                    if (!Store.Writable) return;
                    // A save with no alarms carries no entry for this plugin.
                    if (Store.Count > 0) GameState.modData[Id] = Store.Serialize();
                    else GameState.modData.Remove(Id);
                });
            }
        }

        // Stop ringing alarms and clear the stored ones before a save loads.
        [HarmonyPatch(typeof(SaveLoadManager), nameof(SaveLoadManager.LoadGame))]
        private static class LoadGamePatch
        {
            private static void Prefix() { Guard("load reset", () =>
            {
                // Ringing alarms are stopped before their stored data is cleared.
                ChronometerAlarm.StopAll();
                Store.Reset();
                // Removing the previous session's entry stops it from being read back if the
                // loaded save has none.
                GameState.modData.Remove(Id);
            }); }
        }

        [HarmonyPatch(typeof(SaveLoadManager), nameof(SaveLoadManager.LoadModData))]
        private static class LoadModDataPatch
        {
            private static void Postfix() { Guard("load", () =>
            {
                // When there is no entry, TryGetValue leaves data null and Store.Load receives
                // null.
                GameState.modData.TryGetValue(Id, out string data);
                if (!Store.Load(data))
                    Log.LogWarning("Saved alarms could not be read and were left unchanged in the save: " + Store.Problem);
            }); }
        }

        [HarmonyPatch(typeof(StartMenu), nameof(StartMenu.StartNewGame))]
        private static class NewGamePatch
        {
            /// <summary>
            /// A new game gets the same reset as a load, so alarms from the last session do not
            /// carry over.
            /// </summary>
            private static void Prefix() { Guard("new game reset", () =>
            {
                ChronometerAlarm.StopAll();
                Store.Reset();
                GameState.modData.Remove(Id);
            }); }
        }
    }
}
