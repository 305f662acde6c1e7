using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    /// <summary>
    /// A controller input bound to an action, with the input that must be held with it (None for
    /// a plain press).
    /// </summary>
    public class ControllerBindingPair
    {
        public ControllerBindingPair(ControllerBinding binding, ControllerBinding holdBinding)
        {
            Binding = binding;
            HoldBinding = holdBinding;
        }

        public ControllerBinding Binding { get; set; }

        public ControllerBinding HoldBinding { get; set; }

        // Shown in the controller mappings page, e.g. "Button5 + Button1".
        public override string ToString() => HoldBinding == ControllerBinding.None ? Binding.ToString() : HoldBinding + " + " + Binding;
    }
}
