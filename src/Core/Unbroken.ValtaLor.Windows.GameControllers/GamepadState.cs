using System;
using System.Runtime.InteropServices;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.GameControllers
{
    /// <summary>
    /// One reading of a controller, laid out as the XInput gamepad record. Buttons 1 to 10 are A, B, X, Y, left
    /// shoulder, right shoulder, Back, Start, left stick press and right stick press; 11 to 16 never occur here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct GamepadState
    {
        private static readonly ushort[] ButtonMasks = { 0x1000, 0x2000, 0x4000, 0x8000, 0x0100, 0x0200, 0x0020, 0x0010, 0x0040, 0x0080 };

        public ushort Buttons;
        public byte LeftTrigger;
        public byte RightTrigger;
        public short LeftX;
        public short LeftY;
        public short RightX;
        public short RightY;

        public static bool IsAxis(ControllerBinding input) => input >= ControllerBinding.LeftStickUp;

        /// <summary>The part of an input's travel that is ignored, so that a resting stick or trigger reads as released.</summary>
        public static double DeadZone(ControllerBinding input) =>
            input >= ControllerBinding.LeftTrigger ? 0.12 : IsAxis(input) ? 0.25 : 0.5;

        /// <summary>How far an input is pressed, from 0 to 1 (buttons give 0 or 1).</summary>
        public double GetValue(ControllerBinding input)
        {
            switch (input)
            {
                case ControllerBinding.None:
                    return 0;
                case ControllerBinding.DPadUp:
                    return Bit(0x0001);
                case ControllerBinding.DPadDown:
                    return Bit(0x0002);
                case ControllerBinding.DPadLeft:
                    return Bit(0x0004);
                case ControllerBinding.DPadRight:
                    return Bit(0x0008);
                case ControllerBinding.LeftStickUp:
                    return Half(LeftY);
                case ControllerBinding.LeftStickDown:
                    return Half(-LeftY);
                case ControllerBinding.LeftStickLeft:
                    return Half(-LeftX);
                case ControllerBinding.LeftStickRight:
                    return Half(LeftX);
                case ControllerBinding.RightStickUp:
                    return Half(RightY);
                case ControllerBinding.RightStickDown:
                    return Half(-RightY);
                case ControllerBinding.RightStickLeft:
                    return Half(-RightX);
                case ControllerBinding.RightStickRight:
                    return Half(RightX);
                case ControllerBinding.LeftTrigger:
                    return LeftTrigger / 255.0;
                case ControllerBinding.RightTrigger:
                    return RightTrigger / 255.0;
                default:
                    var index = input - ControllerBinding.Button1;
                    return index < ButtonMasks.Length ? Bit(ButtonMasks[index]) : 0;
            }
        }

        public bool IsPressed(ControllerBinding input) => input != ControllerBinding.None && GetValue(input) > DeadZone(input);

        /// <summary>Several controllers read as one: any button down counts, and each axis takes the larger deflection.</summary>
        public static GamepadState Merge(GamepadState a, GamepadState b) => new GamepadState
        {
            Buttons = (ushort)(a.Buttons | b.Buttons),
            LeftTrigger = Math.Max(a.LeftTrigger, b.LeftTrigger),
            RightTrigger = Math.Max(a.RightTrigger, b.RightTrigger),
            LeftX = Larger(a.LeftX, b.LeftX),
            LeftY = Larger(a.LeftY, b.LeftY),
            RightX = Larger(a.RightX, b.RightX),
            RightY = Larger(a.RightY, b.RightY),
        };

        private double Bit(ushort mask) => (Buttons & mask) != 0 ? 1 : 0;

        private static double Half(int value) => Math.Clamp(value / 32767.0, 0, 1);

        private static short Larger(short a, short b) => Math.Abs((int)a) >= Math.Abs((int)b) ? a : b;
    }
}
