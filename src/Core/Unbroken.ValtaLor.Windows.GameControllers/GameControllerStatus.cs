using System;
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.GameControllers
{
    /// <summary>
    /// One poll of the controllers: the reading before and the reading now, matched against the input bindings.
    /// An input is pressed when it is past its dead zone. A binding is active when its input is pressed and its hold
    /// input (if any) too; a binding without a hold input stays inactive while another binding uses the same input
    /// with a hold input that is pressed, so that a combination does not also trigger the plain input's action.
    /// </summary>
    public class GameControllerStatus
    {
        private static readonly ControllerBinding[] Inputs = Enum.GetValues<ControllerBinding>().Where(i => i != ControllerBinding.None).ToArray();

        private readonly GamepadState _previous;
        private readonly GamepadState _current;
        private readonly List<InputBinding> _bindings;

        internal GameControllerStatus(GamepadState previous, GamepadState current, IEnumerable<InputBinding> bindings)
        {
            _previous = previous;
            _current = current;
            _bindings = (bindings ?? Enumerable.Empty<InputBinding>()).Where(b => b != null && b.ControllerBinding != ControllerBinding.None).ToList();
        }

        public bool GetWasBindingJustPressedForAction(InputAction action) =>
            For(action).Any(b => IsActive(b, _current) && !IsActive(b, _previous));

        /// <summary>True from the second poll on which a binding of the action is active.</summary>
        public bool GetIsBindingHeldForAction(InputAction action) =>
            For(action).Any(b => IsActive(b, _current) && IsActive(b, _previous));

        public bool GetWasBindingJustReleasedForAction(InputAction action) =>
            For(action).Any(b => !IsActive(b, _current) && IsActive(b, _previous));

        /// <summary>True when no binding of either action is active now.</summary>
        public bool GetAreBindingsInactive(InputAction first, InputAction second) =>
            !For(first).Concat(For(second)).Any(b => IsActive(b, _current));

        public bool GetIsBindingSet(InputAction action) => For(action).Any();

        public bool GetIsBindingAnAxis(InputAction action) => For(action).Any(b => GamepadState.IsAxis(b.ControllerBinding));

        /// <summary>The largest deflection of the action's axis bindings beyond their dead zone, scaled to 0..1.</summary>
        public double GetAxisValueForAction(InputAction action) =>
            For(action)
                .Where(b => GamepadState.IsAxis(b.ControllerBinding) && (b.ControllerHoldBinding == ControllerBinding.None || _current.IsPressed(b.ControllerHoldBinding)))
                .Select(b => Scaled(b.ControllerBinding))
                .DefaultIfEmpty(0)
                .Max();

        /// <summary>Whether button <paramref name="index"/> (0 for button 1) went down on this poll.</summary>
        public bool GetButtonJustPressedState(int index)
        {
            var input = ControllerBinding.Button1 + index;
            return index >= 0 && input <= ControllerBinding.Button16 && _current.IsPressed(input) && !_previous.IsPressed(input);
        }

        /// <summary>
        /// The combination to bind, reported when an input is released: that input, and as hold input another one
        /// held down since before (or None). Releasing a lone input binds it alone.
        /// </summary>
        public bool GetInputCombination(out ControllerBinding binding, out ControllerBinding holdBinding)
        {
            binding = Inputs.FirstOrDefault(i => _previous.IsPressed(i) && !_current.IsPressed(i));
            var released = binding;
            holdBinding = binding == ControllerBinding.None
                ? ControllerBinding.None
                : Inputs.FirstOrDefault(i => i != released && _previous.IsPressed(i) && _current.IsPressed(i));
            return binding != ControllerBinding.None;
        }

        public bool GetIsThereNoInput() => !Inputs.Any(i => _current.IsPressed(i));

        private IEnumerable<InputBinding> For(InputAction action) => _bindings.Where(b => b.InputAction == action);

        private bool IsActive(InputBinding binding, GamepadState state)
        {
            if (!state.IsPressed(binding.ControllerBinding))
            {
                return false;
            }
            if (binding.ControllerHoldBinding != ControllerBinding.None)
            {
                return state.IsPressed(binding.ControllerHoldBinding);
            }
            return !_bindings.Any(o => o.ControllerBinding == binding.ControllerBinding && o.ControllerHoldBinding != ControllerBinding.None
                && state.IsPressed(o.ControllerHoldBinding));
        }

        private double Scaled(ControllerBinding input)
        {
            var value = _current.GetValue(input);
            var deadZone = GamepadState.DeadZone(input);
            return value > deadZone ? (value - deadZone) / (1 - deadZone) : 0;
        }
    }
}
