/*
 * Helpers for a game session in the main view model. They copy recorded video files into the
 * played game's recording location, build a handler that closes the startup screen, and merge
 * Steam and GOG play statistics into a game and its additional applications. Steam data is looked
 * up by numeric app id in a dictionary, and GOG data by string id in a list. Steam values are
 * written first and overwrite the game's values. The GOG pass then only raises play time or moves
 * the last played date later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations.Gog;
using Unbroken.ValtaLor.Windows.Integrations.Steam;
using Unbroken.ValtaLor.Windows.Views;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels;

public partial class MainViewModel : PropertyChangedBase, IBigBoxMainViewModel
{
    /// <summary>
    /// Each file is copied, not moved, so the source files stay in place. A copy that throws is
    /// logged as an ignored exception, and the loop goes on with the next file, so one bad file
    /// does not stop the rest.
    /// </summary>
    private void SafelyMoveVideoFiles(List<string> filesToCopy)
    {
        foreach (string current in filesToCopy)
        {
            try
            {
                // The destination comes from GameBeingPlayed for the recording video type and
                // keeps the source file's extension, so a .mp4 source gets a .mp4 destination.
                File.Copy(current, GameBeingPlayed.GetNextVideoFilePath(VideoTypes.Recording, Path.GetExtension(current)));
            }
            catch (Exception ex)
            {
                Root.Logging.PublishIgnoredException(ex, null);
            }
        }
    }

    /// <summary>
    /// Returns the delegate rather than running it, so the caller can attach it to an event.
    /// settings is captured now, while EmulatorBeingRun and SteamBeingRun are read only when the
    /// handler fires.
    /// </summary>
    private EventHandler RevertStartupScreenChanges(BigBoxSettings settings)
    {
        EventHandler revert = delegate
        {
            // A null EmulatorBeingRun counts as allowing the startup screen. The screen is shut
            // down only when it was in use and the launch was not through Steam.
            if (settings.UseStartupScreen && (EmulatorBeingRun?.UseStartupScreen ?? true) && !SteamBeingRun)
            {
                MainStartupView.Instance?.ShutDown();
            }
        };
        return revert;
    }

    private void UpdatePlayStats(GameBase gameBase, Dictionary<int, OwnedSteamGameData> dictionary, List<Gog.GameData> list)
    {
        if (gameBase is Game game)
        {
            // A Steam match needs a Steam app id that parses as an int and has an entry in
            // dictionary. A non-numeric id skips the Steam step without error.
            if (game.HasSteamAppId(out var appId, false) && int.TryParse(appId, out var result) && dictionary.TryGetValue(result, out var value))
            {
                // Steam play time is multiplied by 60 before it is stored, so 90 becomes 5400,
                // whereas GOG Playtime below is stored as it is.
                game.PlayTime = value.PlayTime * 60;
                game.LastPlayedDate = value.LastPlayed;
                game.HasSteamAchievements = value.HasAchievements;
            }
            if (game.HasGogAppId(out appId, false))
            {
                Gog.GameData gameData = list.FirstOrDefault((Gog.GameData g) => string.Equals(g.GogAppId, appId));
                if (gameData != null)
                {
                    // GOG replaces play time only when its value is larger, so the higher figure
                    // wins. For example, Steam 5400 and GOG 3000 keeps 5400.
                    if (game.PlayTime < gameData.Playtime)
                    {
                        game.PlayTime = gameData.Playtime;
                    }
                    // A missing date is filled from GOG; otherwise the later of the two dates is
                    // kept.
                    if (!game.LastPlayedDate.HasValue || (game.LastPlayedDate < gameData.LastPlayed))
                    {
                        game.LastPlayedDate = gameData.LastPlayed;
                    }
                    game.HasGogAchievements = gameData.HasAchievements;
                }
            }
            // Without additional applications the method ends after updating the game's own stats.
            if (game.AdditionalApplications == null)
            {
                return;
            }
            foreach (AdditionalApplication item in game.AdditionalApplications.Cast<AdditionalApplication>())
            {
                // A Steam match for an additional application overwrites its stats and skips the
                // GOG lookup for it. The achievement flags are set on the parent game, so among
                // the matching applications the last one's value stays.
                if (item.SteamAppId.HasValue && dictionary.TryGetValue(item.SteamAppId.Value, out var value2))
                {
                    item.PlayTime = value2.PlayTime * 60;
                    item.LastPlayed = value2.LastPlayed;
                    game.HasSteamAchievements = value2.HasAchievements;
                    continue;
                }
                if (string.IsNullOrWhiteSpace(item.GogAppId))
                {
                    continue;
                }
                Gog.GameData gameData2 = list.FirstOrDefault((Gog.GameData g) => string.Equals(g.GogAppId, item.GogAppId));
                if (gameData2 != null)
                {
                    if (item.PlayTime < gameData2.Playtime)
                    {
                        item.PlayTime = gameData2.Playtime;
                    }
                    if (!item.LastPlayed.HasValue || (item.LastPlayed < gameData2.LastPlayed))
                    {
                        item.LastPlayed = gameData2.LastPlayed;
                    }
                    game.HasGogAchievements = gameData2.HasAchievements;
                }
            }
        }
    }
}
