/*
 * Lists a game's manual entries, taken from its additional applications, in a popup and opens the
 * one picked. OnEnter keeps only items whose IsManual is true, sorted by name, with the first as
 * default. OnAdditionalApplication then follows the global BigBox setting. With the built-in PDF
 * reader, the manual's full path goes to ShowWeb together with the view model given to the
 * constructor. Otherwise the document is launched through its emulator, or a not-configured
 * message is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
    public class SelectAdditionalDocumentMenuAction : MenuActionBase
    {
        private readonly Game _game;
        private readonly ChildViewModelBase _fromViewModel;

        public SelectAdditionalDocumentMenuAction(Game game, ChildViewModelBase fromViewModel)
            : base(game)
        {
            _game = game;
            _fromViewModel = fromViewModel;
        }

        public override void OnEnter()
        {
            Dictionary<AdditionalApplication, string> options = new Dictionary<AdditionalApplication, string>();
            AdditionalApplication defaultOption = null;

            foreach (AdditionalApplication item in base
                .Game
                .AdditionalApplications
                .Cast<AdditionalApplication>()
                .OrderBy((app) => app.Name)
                .ToList())
            {
                // This filter is the inverse of the one in SelectAdditionalApplicationMenuAction:
                // only manuals are offered here.
                if (item.IsManual())
                {
                    if (defaultOption == null)
                    {
                        defaultOption = item;
                    }

                    options.Add(item, item.Name);
                }
            }

            App.MainViewModel.ShowPopup(new SelectOptionPopupViewModel<AdditionalApplication>(Strings.LabelAdditionalDocuments, OnAdditionalApplication, options, defaultOption));
        }

        private void OnAdditionalApplication(AdditionalApplication document)
        {
            string manualPath = FileHelper.GetFullPath(document.ApplicationPath);
            // The popup is hidden before any branch runs, so each outcome starts with it closed.
            App.MainViewModel.HidePopup();
            if (!Root.DataManager.GetGlobalBigBoxSettings().UseBuiltInPdfReaderForManuals)
            {
                // A document whose EmulatorId is the text of Guid.Empty goes to the not-configured
                // message instead of a launch.
                if (document.EmulatorId != Guid.Empty.ToString())
                {
                    GameBase game;
                    Game game2 = (Root.DataManager.Games.TryGetValue(document.GameId, out game) ? game as Game : null);
                    // The game is null if GameId is not in the game list. The launch goes ahead
                    // when all dependencies exist, or when the missing-dependency check says not
                    // to stop. The check waits for the popup's answer, so it runs off the UI thread.
                    Threading.Queue(delegate
                    {
                        if (EmulatorDependencies.HasAllRequiredDependencies(game2, document) || !Root.ApplicationSpecific.ShouldStopForMissingDependencies(game2, document))
                        {
                            // The launch is marshalled back with Threading.Invoke. It passes
                            // _game, the game this action was built with, not the game2 found by
                            // lookup.
                            Threading.Invoke(() => document.Launch(_game));
                        }
                    });
                }
                else
                {
                    GameBase game3;
                    // The message gets the game found by the document's GameId, or null if the
                    // lookup fails.
                    Root.ApplicationSpecific.ShowEmulatorNotConfiguredMessage((!Root.DataManager.Games.TryGetValue(document.GameId, out game3)) ? null : (game3 as Game), document);
                }
            }
            else
            {
                App.MainViewModel.ShowWeb(manualPath, _fromViewModel);
            }
        }
    }
}
