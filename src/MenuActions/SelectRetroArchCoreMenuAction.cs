/*
 * A menu action that lets the user pick which RetroArch core to launch a game with. OnEnter maps
 * each candidate EmulatorPlatform to a readable core name taken from its command line. It shows a
 * selection popup with the first candidate preselected. The chosen core goes to OnCoreSelected,
 * which launches the game through the emulator stored under the given id, using that core's
 * command line and passing on the stop and refresh callbacks.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
    public class SelectRetroArchCoreMenuAction : MenuActionBase
    {
        private readonly IEnumerable<EmulatorPlatform> _retroArchCores;
        private readonly string _emulatorId;
        private readonly Action _refreshAction;
        private readonly Action _stopAction;

        public SelectRetroArchCoreMenuAction(Game game, string emulatorId, IEnumerable<EmulatorPlatform> retroArchCores,
            Action stopAction, Action refreshAction) : base(game)
        {
            _refreshAction = refreshAction;
            _stopAction = stopAction;
            _retroArchCores = retroArchCores;
            _emulatorId = emulatorId;
        }

        /// <summary>
        /// Example: -L "cores\snes9x_libretro.dll" matches, and stripping the quotes, ".dll" and
        /// "-L cores\" leaves snes9x_libretro. A command line with no match is returned whole,
        /// trimmed.
        /// </summary>
        private static string GetCoreName(object commandLine)
        {
            var match = new Regex("-l \"?cores\\\\.*?.dll *(\"|”)?", RegexOptions.IgnoreCase).Match((string)commandLine);
            return ((string)(match.Success
                ? match.Value.Replace("”", "").Replace("\"", "").Replace(".dll", "").Replace("-L cores\\", "")
                : commandLine)).Trim();
        }

        public override void OnEnter()
        {
            var optionedEmulatorPlatforms = new Dictionary<EmulatorPlatform, string>();
            EmulatorPlatform defaultEmulatorPlatform = null;
            foreach (var emulatorPlatform in _retroArchCores)
            {
                // The first core in enumeration order becomes the default; with no cores the
                // default stays null.
                if (defaultEmulatorPlatform == null)
                {
                    defaultEmulatorPlatform = emulatorPlatform;
                }

                // Dictionary.Add throws if the same platform object appears twice in the sequence.
                optionedEmulatorPlatforms.Add(emulatorPlatform, GetCoreName(emulatorPlatform.CommandLine));
            }

            App.MainViewModel.ShowPopup(new SelectOptionPopupViewModel<EmulatorPlatform>(Properties.Strings.LabelLaunchWith, OnCoreSelected,
                optionedEmulatorPlatforms, defaultEmulatorPlatform));
        }

        private void OnCoreSelected(EmulatorPlatform core)
        {
            App.MainViewModel.PlayGame(Game, null, _stopAction, _refreshAction,
                Root.DataManager.Emulators[_emulatorId], core.CommandLine, false);
        }
    }
}
