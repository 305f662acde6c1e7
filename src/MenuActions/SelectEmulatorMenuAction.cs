/*
 * Lets the user pick which emulator to launch a game with, from the sequence passed in. OnEnter
 * builds a popup whose options are the emulators in their given order, with the first as default,
 * and the choice comes back to OnEmulator. A non-RetroArch emulator launches straight away with
 * the command line of the first platform entry matching the game. A RetroArch emulator goes on to
 * a core selection built from its matching platform entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
    public class SelectEmulatorMenuAction : MenuActionBase
    {
        private readonly Action onRefresh;
        private readonly Action onStop;
        private readonly IEnumerable<Emulator> emulators;

        public SelectEmulatorMenuAction(Game game, IEnumerable<Emulator> emulators, Action stopAction, Action refreshAction) : base(game)
        {
            onRefresh = refreshAction;
            onStop = stopAction;
            this.emulators = emulators;
        }

        public override void OnEnter()
        {
            Dictionary<Emulator, string> options = new Dictionary<Emulator, string>();
            Emulator defaultOption = null;

            // The first emulator yielded becomes the default, and an empty sequence leaves it
            // null; the same instance appearing twice would make Add throw.
            foreach (Emulator item in this.emulators)
            {
                if (defaultOption == null)
                {
                    defaultOption = item;
                }

                options.Add(item, item.Title);
            }

            string message = Strings.LabelLaunchWith;
            Action<Emulator> action = OnEmulator;
            Dictionary<Emulator, string> options2 = options;
            Emulator defaultOption2 = defaultOption;
            App.MainViewModel.ShowPopup(new SelectOptionPopupViewModel<Emulator>(message, action, options2, defaultOption2));
        }

        private void OnEmulator(Emulator emulator)
        {
            // RetroArch is recognised only by a case-insensitive title prefix, so a title such as
            // "retroarch cores" counts too.
            if (!emulator.Title.StartsWith("RetroArch", StringComparison.OrdinalIgnoreCase))
            {
                // If no platform entry matches, FirstOrDefault yields null and the
                // null-conditional passes a null command line.
                App.MainViewModel.PlayGame(base.Game, null, onStop, onRefresh, emulator, emulator.Platforms.FirstOrDefault(IsMatchingPlatform)?.CommandLine);
                return;
            }
            // Default entries sort first because false orders before true in !p.IsDefault, then by
            // command line text. For a default "b" and a non-default "a", the order is "b", "a".
            // Entries without a command line are dropped.
            IOrderedEnumerable<EmulatorPlatform> source = (emulator.Platforms.Where(IsMatchingPlatformWithCommandLine).OrderBy((EmulatorPlatform p) => !p.IsDefault).ThenBy((EmulatorPlatform p) => p.CommandLine));
            // The core picker is entered directly rather than shown as a menu item, and it carries
            // the same stop and refresh callbacks.
            new SelectRetroArchCoreMenuAction(base.Game, emulator.Id, source, onStop, onRefresh).OnEnter();
        }

        private bool IsMatchingPlatformWithCommandLine(EmulatorPlatform platform)
        {
            if (!LocalDb.PlatformsMatch(platform.Platform, Game.Platform))
            {
                return false;
            }
            return !string.IsNullOrEmpty(platform.CommandLine);
        }

        private bool IsMatchingPlatform(EmulatorPlatform platform)
        {
            return LocalDb.PlatformsMatch(platform.Platform, Game.Platform);
        }
    }
}
