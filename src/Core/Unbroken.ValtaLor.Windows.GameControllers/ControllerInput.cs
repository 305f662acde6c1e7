namespace Unbroken.ValtaLor.Windows.GameControllers
{
    /// <summary>
    /// The game controllers as the program reads them.
    /// </summary>
    public class ControllerInput
    {
        /// <summary>
        /// Takes the controllers' current state as the new starting point, so inputs held now (such as the
        /// press that opened a prompt) do not count as new presses.
        /// </summary>
        public void RefreshInput()
        {
            var settings = Root.DataManager.GetGlobalBigBoxSettings();
            GameControllerHandler.Initialize(settings.EnableGamepad, settings.UseAllControllers, settings.GamepadId, settings.GamepadName);
        }
    }
}
