using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Native;

namespace Unbroken.ValtaLor.Windows.GameControllers
{
    /// <summary>
    /// Reads the XInput controllers (slots 0 to 3, whose number is the device id) and turns each poll into a
    /// <see cref="GameControllerStatus"/> against the stored input bindings.
    /// </summary>
    public static class GameControllerHandler
    {
        private const int Slots = 4;

        // Reading an empty slot is slow, so empty slots are probed again only every few seconds, unless the caller
        // asks to look up the controllers on every poll (for controllers that connect unreliably).
        private static readonly TimeSpan LookupInterval = TimeSpan.FromSeconds(3);
        private static readonly object Sync = new object();
        private static readonly bool[] Connected = new bool[Slots];
        private static DateTime _lastLookup = DateTime.MinValue;
        private static GamepadState _previous;
        private static bool _enabled = true;

        /// <summary>
        /// Turns controller reading on or off (it is on until this is called) and takes the current reading as the
        /// starting point, so that inputs already down do not count as presses.
        /// </summary>
        public static void Initialize(bool enabled, bool useAllControllers, string gamepadId, string gamepadName)
        {
            lock (Sync)
            {
                _enabled = enabled;
                _previous = (enabled ? Read(gamepadId, gamepadName, useAllControllers, true) : null) ?? default;
            }
        }

        /// <summary>
        /// Polls the chosen controller (or all of them merged) and compares it with the previous poll; null when no
        /// controller is connected or reading is off. The chosen one is the slot numbered <paramref name="gamepadId"/>,
        /// else the one named <paramref name="gamepadName"/>, else the first connected.
        /// </summary>
        public static GameControllerStatus GetStatus(string gamepadId, string gamepadName, bool useAllControllers, bool problematicControllerCompatibility)
        {
            lock (Sync)
            {
                var current = _enabled ? Read(gamepadId, gamepadName, useAllControllers, problematicControllerCompatibility) : null;
                if (current == null)
                {
                    _previous = default;
                    return null;
                }
                var status = new GameControllerStatus(_previous, current.Value, Root.DataManager?.InputBindings?.Values);
                _previous = current.Value;
                return status;
            }
        }

        /// <summary>The connected controllers: slot number to display name.</summary>
        public static Dictionary<string, string> GetCurrentDevices()
        {
            lock (Sync)
            {
                for (var i = 0; i < Slots; i++)
                {
                    Connected[i] = ReadSlot(i) != null;
                }
                return Enumerable.Range(0, Slots).Where(i => Connected[i]).ToDictionary(i => i.ToString(), DeviceName);
            }
        }

        /// <summary>
        /// Controller shortcuts while another program (the game) has the focus: with the hold binding active, the up
        /// and down bindings change the volume, right brings the front end back and left closes the focused window;
        /// the pause binding alone calls <paramref name="gamePause"/>. True when one of them acted.
        /// </summary>
        public static bool ProcessControllerAutomation(GameControllerStatus status, InputAction volumeUp, InputAction volumeDown,
            InputAction showFrontEnd, InputAction closeWindow, InputAction hold, Action gamePause, InputAction pause)
        {
            if (status == null || State.MainWindowActive)
            {
                return false;
            }
            if (status.GetWasBindingJustPressedForAction(pause))
            {
                gamePause?.Invoke();
                return true;
            }
            if (!status.GetWasBindingJustPressedForAction(hold) && !status.GetIsBindingHeldForAction(hold))
            {
                return false;
            }
            if (status.GetWasBindingJustPressedForAction(volumeUp))
            {
                NativeMethods.VolumeUp();
            }
            else if (status.GetWasBindingJustPressedForAction(volumeDown))
            {
                NativeMethods.VolumeDown();
            }
            else if (status.GetWasBindingJustPressedForAction(showFrontEnd))
            {
                NativeMethods.SetForegroundWindow(Root.MainWindowHandle);
            }
            else if (status.GetWasBindingJustPressedForAction(closeWindow))
            {
                NativeMethods.CloseForegroundWindow(0);
            }
            else
            {
                return false;
            }
            return true;
        }

        private static string DeviceName(int slot) => $"Controller {slot + 1}";

        private static GamepadState? Read(string gamepadId, string gamepadName, bool useAll, bool lookupAlways)
        {
            Lookup(lookupAlways);
            var states = new GamepadState?[Slots];
            for (var i = 0; i < Slots; i++)
            {
                if (Connected[i])
                {
                    states[i] = ReadSlot(i);
                    Connected[i] = states[i] != null;
                }
            }
            var connected = Enumerable.Range(0, Slots).Where(i => Connected[i]).ToList();
            if (connected.Count == 0)
            {
                return null;
            }
            if (useAll)
            {
                return connected.Select(i => states[i].Value).Aggregate(GamepadState.Merge);
            }
            var chosen = connected.Where(i => i.ToString() == gamepadId).Concat(connected.Where(i => DeviceName(i) == gamepadName)).DefaultIfEmpty(connected[0]).First();
            return states[chosen];
        }

        private static void Lookup(bool always)
        {
            if (!always && DateTime.Now - _lastLookup < LookupInterval)
            {
                return;
            }
            _lastLookup = DateTime.Now;
            for (var i = 0; i < Slots; i++)
            {
                Connected[i] = Connected[i] || ReadSlot(i) != null;
            }
        }

        private static GamepadState? ReadSlot(int slot)
        {
            try
            {
                return XInputGetState(slot, out var state) == 0 ? state.Gamepad : null;
            }
            catch (DllNotFoundException)
            {
                return null;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct XInputState
        {
            public uint PacketNumber;
            public GamepadState Gamepad;
        }

        [DllImport("xinput1_4.dll")]
        private static extern int XInputGetState(int dwUserIndex, out XInputState pState);
    }
}
