/*
 * Walks the user through starting a RetroArch netplay session for one game, either hosting it or
 * joining a typed-in host. After a premium check, an on-screen keyboard collects a nickname, and
 * its Done event feeds OnNicknameEntered. That method either hosts at once or, for a join, opens a
 * second keyboard whose Done event feeds OnHostAddressEntered. The fields _nickname and _hostSpec
 * carry the entered text between these steps and into the settings writers that run once a session
 * has been started.
 */
using System;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;
using Unbroken.ValtaLor.Windows.Services;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
    public class RetroArchNetplayMenuAction : MenuActionBase
    {
        private readonly Emulator _emulator;
        /// <summary>
        /// Picks the branch in OnNicknameEntered: true hosts right after a valid nickname, false
        /// goes on to ask for a host address.
        /// </summary>
        private readonly bool _host;
        /// <summary>
        /// Holds the keyboard's starting text and later the value passed to Host or JoinManual and
        /// saved; after a blank entry it briefly holds the nickname label instead.
        /// </summary>
        private string _nickname;
        /// <summary>
        /// Same role as _nickname for the join address; after a blank entry it holds the
        /// host-address label.
        /// </summary>
        private string _hostSpec;

        public RetroArchNetplayMenuAction(Emulator retroArchEmulator, Game game, bool host)
            : base(game)
        {
            _emulator = retroArchEmulator;
            _host = host;
        }

        public override void OnEnter()
        {
            // Without premium status the flow stops here after recording the trial popup, and no
            // keyboard is shown.
            if (!Root.StateManager.IsPremium)
            {
                Telemetry.TrialPopupShown("RetroArchNetplay");
                App.MainViewModel.ShowTrialRestrictionPopup();
                return;
            }
            // The last saved nickname seeds the keyboard, so a returning user can confirm it
            // unchanged.
            _nickname = Root.DataManager.Settings.RetroArchNetplayLastNickname;
            PromptNickname();
        }

        private void PromptNickname()
        {
            // A fresh keyboard view model is made for each prompt, so each re-prompt subscribes
            // its own Done handler on its own instance.
            KeyboardViewModel keyboardViewModel = new KeyboardViewModel(_nickname, Strings.LabelChooseANickname);
            keyboardViewModel.Done += OnNicknameKeyboardDone;
            App.MainViewModel.ShowPopup(keyboardViewModel);
        }

        private void PromptHostAddress()
        {
            KeyboardViewModel keyboardViewModel = new KeyboardViewModel(_hostSpec, Strings.LabelTypeInAHostAddress);
            keyboardViewModel.Done += OnHostKeyboardDone;
            App.MainViewModel.ShowPopup(keyboardViewModel);
        }

        private void OnNicknameEntered(string nickname)
        {
            // A null keyboard result is treated as empty, so it reaches the required-nickname
            // error instead of failing on Trim.
            if (nickname == null)
            {
                nickname = string.Empty;
            }
            _nickname = nickname;
            if (nickname.Trim().Length == 0)
            {
                // The keyboard's next starting text becomes the nickname label, and PromptNickname
                // is handed to ShowMessage so the keyboard can be shown again.
                _nickname = Strings.LabelNickname;
                App.MainViewModel.ShowMessage(Strings.ErrorNicknameRequired, null, true, 0.4f, 0.3f, null, PromptNickname);
                return;
            }
            // Any space is rejected, not just leading or trailing ones: "  bob" passes the blank
            // check but gets the spaces error below, and the entered text seeds the next keyboard.
            if (!nickname.Contains(" "))
            {
                if (_host)
                {
                    // Host gets one callback that launches the game with the emulator and command
                    // line it supplies, and one that shows its error text.
                    RetroArchNetplay.Host(_nickname, Game, _emulator,
                        (Game g, Emulator e, string c) => App.MainViewModel.PlayGame(g, null, null, null, e, c),
                        (string error) => App.MainViewModel.ShowMessage(error, null, true, 0.5f, 0.34f, null, null));
                    // The settings write is handed to BackgroundReloadSave as a delegate; it runs
                    // only after a valid nickname, so a rejected entry does not reach the settings
                    // here.
                    Root.DataManager.BackgroundReloadSave(SaveNickname);
                    return;
                }
                // Joining seeds the address keyboard with the last server used.
                _hostSpec = Root.DataManager.Settings.RetroArchNetplayLastServer;
                PromptHostAddress();
                return;
            }
            App.MainViewModel.ShowMessage(Strings.ErrorSpacesNotAllowed, null, true, 0.4f, 0.3f, null, PromptNickname);
        }

        private void OnHostAddressEntered(string address)
        {
            if (address == null)
            {
                address = string.Empty;
            }
            _hostSpec = address;
            // The address checks mirror the nickname checks: blank gives the required error,
            // spaces give the spaces error, and anything else joins.
            if (address.Trim().Length == 0)
            {
                _hostSpec = Strings.LabelHostAddress;
                App.MainViewModel.ShowMessage(Strings.ErrorHostAddressRequired, null, true, 0.4f, 0.3f, null, PromptHostAddress);
            }
            else if (!address.Contains(" "))
            {
                RetroArchNetplay.JoinManual(_nickname, _hostSpec, Game, _emulator,
                    (Game g, Emulator e, string c) => App.MainViewModel.PlayGame(g, null, null, null, e, c),
                    (string error) => App.MainViewModel.ShowMessage(error, null, true, 0.5f, 0.34f, null, null));
                // Both values are saved for next time, only after JoinManual has been called.
                Root.DataManager.BackgroundReloadSave(SaveNicknameAndServer);
            }
            else
            {
                App.MainViewModel.ShowMessage(Strings.ErrorSpacesNotAllowed, null, true, 0.4f, 0.3f, null, PromptHostAddress);
            }
        }

        /// <summary>
        /// A separate entry point that opens the netplay browser popup; it uses neither the prompt
        /// flow nor its fields.
        /// </summary>
        public static void OpenNetplayBrowser(string nickname = null)
        {
            App.MainViewModel.ShowPopup(new RetroArchNetplayViewModel(nickname));
        }

        private void OnNicknameKeyboardDone(object sender, EventArgs e)
        {
            // The sender is the keyboard view model that raised Done, so its Text is the entered
            // nickname.
            OnNicknameEntered(((KeyboardViewModel)sender).Text);
        }

        private void OnHostKeyboardDone(object sender, EventArgs e)
        {
            OnHostAddressEntered(((KeyboardViewModel)sender).Text);
        }

        /// <summary>
        /// Reads _nickname when BackgroundReloadSave runs it, not when it was queued.
        /// </summary>
        private void SaveNickname()
        {
            Root.DataManager.Settings.RetroArchNetplayLastNickname = _nickname;
        }

        private void SaveNicknameAndServer()
        {
            Root.DataManager.Settings.RetroArchNetplayLastNickname = _nickname;
            Root.DataManager.Settings.RetroArchNetplayLastServer = _hostSpec;
        }
    }
}
