/*
 * Offers a popup listing a game's additional applications other than manuals, and launches the one
 * picked together with the game. OnEnter builds the option list. The popup calls
 * OnAdditionalApplication with the chosen entry, which passes the constructor's stop and refresh
 * callbacks on to PlayGame.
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
    public class SelectAdditionalApplicationMenuAction : MenuActionBase
    {
        private readonly Action onStop;
        private readonly Action onRefresh;

        public SelectAdditionalApplicationMenuAction(Game game, Action stopAction, Action refreshAction) : base(game)
        {
            onRefresh = refreshAction;
            onStop = stopAction;
        }

        public override void OnEnter()
        {
            Dictionary<AdditionalApplication, string> options = new Dictionary<AdditionalApplication, string>();
            AdditionalApplication defaultOption = null;

            // Entries are sorted by name, so the default is the alphabetically first non-manual
            // item: for "Bonus" and "Alt Cut" it is "Alt Cut".
            foreach (AdditionalApplication item in base
                .Game
                .AdditionalApplications
                .Cast<AdditionalApplication>()
                .OrderBy((AdditionalApplication a) => a.Name)
                .ToList())
            {
                // Manuals are offered by SelectAdditionalDocumentMenuAction instead, which keeps
                // exactly the items skipped here.
                if (item.IsManual())
                {
                    continue;
                }
                // With no non-manual items, the default stays null and the popup gets an empty
                // option list.
                if (defaultOption == null)
                {
                    defaultOption = item;
                }
                options.Add(item, item.Name);
            }

            App.MainViewModel.ShowPopup(new SelectOptionPopupViewModel<AdditionalApplication>(Strings.LabelAdditionalAppsVersions, OnAdditionalApplication, options, defaultOption));
        }

        private void OnAdditionalApplication(AdditionalApplication application)
        {
            App.MainViewModel.PlayGame(base.Game, application, onStop, onRefresh);
        }
    }
}
