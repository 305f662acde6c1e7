/*
 * Leaves this interface for desktop mode on a queued task. After a delay, it runs an exit action
 * whose callback clears the active view, closes the mutex and starts Core\ValtaLor.exe with the
 * telemetry session id.
 */
using System.IO;
using System.Threading;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions {
    public class DesktopModeMenuAction : MenuActionBase {
        public DesktopModeMenuAction(Game game) : base(game) { }

        public override void OnEnter() {

            Threading.Queue(() => {

                // The 500 ms wait runs inside the queued work rather than in OnEnter itself.
                Thread.Sleep(500);

                new ExitMenuAction(null, () => {

                    App.MainViewModel.ActiveViewModel = null;
                    // The mutex is closed, and a pause follows, before ValtaLor.exe starts with
                    // the telemetry session id passed through -tid.
                    App.Mutex.Close();
                    Thread.Sleep(700);

                    System.Diagnostics.Process.Start(Path.Combine(NamingHelper.RootFolder, "Core", "ValtaLor.exe"), new[] {
                         "-tid",Telemetry.SessionId.ToString()
                     });
                }).OnEnter(true);
            });
        }
    }
}
