/*
 * Pauses the menu music and opens the game's configuration, passing four launch settings.
 */
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions {
    public class ConfigureMenuAction : MenuActionBase {
        public ConfigureMenuAction(Game game) : base(game) { }

        public override void OnEnter() {
            Music.Pause();
            // Unset settings mean show commands off, ExitDosBox on and both pauses off, the same
            // defaults the additional-application launch uses; music is not resumed here.
            Game.Configure(Root.DataManager.Settings.ShowCommands != null && Root.DataManager.Settings.ShowCommands.Value, Root.DataManager.Settings.ExitDosBox == null || Root.DataManager.Settings.ExitDosBox.Value, Root.DataManager.Settings.PauseBeforeCommands != null && Root.DataManager.Settings.PauseBeforeCommands.Value, Root.DataManager.Settings.PauseBeforeExit != null && Root.DataManager.Settings.PauseBeforeExit.Value);
        }
    }
}
