/*
 * Builds the game startup and game pause options pages and supplies the key-to-label dictionaries
 * that list items on these pages draw their choices from. Each page item is wired to a setter that
 * writes the chosen value to both a global and a specific settings object, and to a loader that
 * reads it back from the specific one. The theme lists rescan folders under the root folder on
 * every access, and their labels depend on the shared m_BuildingViewsPage flag, which also makes
 * ResetPlatformPlaylistThemes do nothing. The remaining methods clear cached images, stored last
 * selections and per-platform or per-playlist themes. Most show a wait message first and then
 * queue the work on Threading.Queue, posting HidePopup back when they finish.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Data;
using Screen = System.Windows.Forms.Screen;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
	public static partial class OptionsPages
	{
		/// <summary>
		/// Loaders read from specific while the original-value functions of the check boxes read
		/// from global, so when a specific object is passed the two can differ. The list items pass
		/// a function returning an empty string in that slot instead.
		/// </summary>
		public static OptionsPage GetGameStartupPage(BigBoxSettings global, BigBoxSettings specific = null)
		{
			OptionsPage optionsPage = new OptionsPage(Strings.LabelGameStartup);
			// Without a specific settings object, both references point at global, so each setter
			// writes the same object twice.
			specific = (specific ?? global);
			// Each item takes a setter (writes both objects), a loader (reads only from specific),
			// and an original-value function.
			optionsPage.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowLoadingGameMessage, delegate(OptionsCheckBoxItem item)
			{
				global.ShowLoadingGameMessage = item.Value;
				specific.ShowLoadingGameMessage = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = specific.ShowLoadingGameMessage;
			}, () => global.ShowLoadingGameMessage, true, false));
			optionsPage.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelEnableStartupScreen, delegate(OptionsCheckBoxItem item)
			{
				global.UseStartupScreen = item.Value;
				specific.UseStartupScreen = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = specific.UseStartupScreen;
			}, () => global.UseStartupScreen, true, false));
			// The StartupThemes lambda runs each time the list is asked for its entries, so theme
			// folders added or removed since the page was built show up without rebuilding it.
			optionsPage.MenuItems.Add(new OptionsListItem(Strings.LabelStartupTheme, delegate(OptionsListItem item)
			{
				global.StartupTheme = item.Value;
				specific.StartupTheme = item.Value;
			}, delegate(OptionsListItem item)
			{
				item.Value = specific.StartupTheme;
			}, () => StartupThemes, () => string.Empty, true, false));
			optionsPage.MenuItems.Add(new OptionsListItem(Strings.LabelMinimumStartupScreenDisplayTime, delegate(OptionsListItem item)
			{
				// item.Value is the list key, not the label. With GetMinimumDisplayTimes the key is in
				// milliseconds, so "3000" parses to 3000. Keys come from int.ToString and contain
				// only digits, so int.Parse reads them back.
				global.MinimumStartupScreenDisplayTime = int.Parse(item.Value);
				specific.MinimumStartupScreenDisplayTime = int.Parse(item.Value);
			}, delegate(OptionsListItem item)
			{
				// The stored integer is turned back into a key. A value outside the five choices,
				// such as 2500, gives "2500", which matches none of the keys in
				// GetMinimumDisplayTimes.
				item.Value = specific.MinimumStartupScreenDisplayTime.ToString();
			}, () => GetMinimumDisplayTimes(), () => string.Empty, true, false));
			// Uses the same millisecond list and the same int.Parse round trip as the startup
			// display time above.
			optionsPage.MenuItems.Add(new OptionsListItem(Strings.LabelMinimumShutdownScreenDisplayTime, delegate(OptionsListItem item)
			{
				global.MinimumShutdownScreenDisplayTime = int.Parse(item.Value);
				specific.MinimumShutdownScreenDisplayTime = int.Parse(item.Value);
			}, delegate(OptionsListItem item)
			{
				item.Value = specific.MinimumShutdownScreenDisplayTime.ToString();
			}, () => GetMinimumDisplayTimes(), () => string.Empty, true, false));
			optionsPage.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideMouseCursorOnStartupScreens, delegate(OptionsCheckBoxItem item)
			{
				global.HideMouseCursorOnStartupScreens = item.Value;
				specific.HideMouseCursorOnStartupScreens = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = specific.HideMouseCursorOnStartupScreens;
			}, () => global.HideMouseCursorOnStartupScreens, true, false));
			return optionsPage;
		}

		/// <summary>
		/// Follows the same pattern as GetGameStartupPage: a missing specific object falls back to
		/// global, setters write both objects, and loaders read only from specific.
		/// </summary>
		public static OptionsPage GetGamePausePage(BigBoxSettings global, BigBoxSettings specific = null)
		{
			OptionsPage optionsPage = new OptionsPage(Strings.LabelGamePause);
			specific = (specific ?? global);
			optionsPage.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelEnablePauseScreen, delegate(OptionsCheckBoxItem item)
			{
				global.UsePauseScreen = item.Value;
				specific.UsePauseScreen = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = specific.UsePauseScreen;
			}, () => global.UsePauseScreen, true, false));
			// The key stored in PauseTheme is a folder name taken from PauseThemes, read again
			// each time the list is shown.
			optionsPage.MenuItems.Add(new OptionsListItem(Strings.LabelPauseTheme, delegate(OptionsListItem item)
			{
				global.PauseTheme = item.Value;
				specific.PauseTheme = item.Value;
			}, delegate(OptionsListItem item)
			{
				item.Value = specific.PauseTheme;
			}, () => PauseThemes, () => string.Empty, true, false));
			optionsPage.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelEnableFadingBigBox, delegate(OptionsCheckBoxItem item)
			{
				global.EnableFadingBigBox = item.Value;
				specific.EnableFadingBigBox = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = specific.EnableFadingBigBox;
			}, () => global.EnableFadingBigBox, true, false));
			optionsPage.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelEnableMutingBigBox, delegate(OptionsCheckBoxItem item)
			{
				global.PauseScreenMuting = item.Value;
				specific.PauseScreenMuting = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = specific.PauseScreenMuting;
			}, () => global.PauseScreenMuting, true, false));
			return optionsPage;
		}

		/// <summary>
		/// The folder name is the key (the stored value, as in the fixed lists below) and the label
		/// the value. When m_BuildingViewsPage is false, the label gets a suffix appended. The folder is
		/// rescanned on every access, and a missing Themes folder throws from Directory.GetDirectories.
		/// </summary>
		public static Dictionary<string, string> Themes => Directory.GetDirectories(Path.Combine(NamingHelper.RootFolder, "Themes")).Select(Path.GetFileName).ToDictionary((string name) => name, (string name) => (!m_BuildingViewsPage) ? $"{name} {Strings.LabelExpandBranches}" : name);

		/// <summary>
		/// Same layout as Themes: folder name as key, label as value, read from StartupThemes on
		/// each access.
		/// </summary>
		public static Dictionary<string, string> StartupThemes => (from path in Directory.GetDirectories(Path.Combine(NamingHelper.RootFolder, "StartupThemes"))
			select Path.GetFileName(path)).ToDictionary((string name) => name, (string name) => (!m_BuildingViewsPage) ? $"{name} {Strings.LabelCopyBranches}" : name);

		/// <summary>
		/// Same layout as StartupThemes, read from the PauseThemes folder. Only the suffix text
		/// appended when m_BuildingViewsPage is false differs.
		/// </summary>
		public static Dictionary<string, string> PauseThemes => (from path in Directory.GetDirectories(Path.Combine(NamingHelper.RootFolder, "PauseThemes"))
			select Path.GetFileName(path)).ToDictionary((string name) => name, (string name) => (!m_BuildingViewsPage) ? $"{name} {Strings.LabelImportBranches}" : name);

		private static Dictionary<string, string> GetSoundPacks()
		{
			return (from path in Directory.GetDirectories(Path.Combine(NamingHelper.RootFolder, "Sounds"))
				select Path.GetFileName(path)).ToDictionary((string name) => (!m_BuildingViewsPage) ? $"{name} {Strings.LabelRemovePlatformMedia}" : name);
		}

		/// <summary>
		/// Keys are zero-based indexes into Screen.AllScreens, and labels are one-based. With two
		/// monitors the result is "0" and "1", shown as screen 1 and screen 2. The order follows
		/// whatever order AllScreens returns.
		/// </summary>
		private static Dictionary<string, string> GetScreens()
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			Screen[] allScreens = Screen.AllScreens;
			for (int i = 0; i < allScreens.Length; i++)
			{
				dictionary.Add(i.ToString(), string.Format(CultureInfo.CurrentCulture, Strings.ValueScreen, i + 1));
			}
			return dictionary;
		}

		private static Dictionary<string, string> GetMarqueeScreens()
		{
			// "-1" is added first so "none" sits ahead of the real screens. The screens then
			// follow with the same zero-based keys as GetScreens.
			Dictionary<string, string> dictionary = new Dictionary<string, string>
			{
				{
					"-1",
					Strings.ValueNone
				}
			};
			// With two monitors the dictionary holds three entries: "-1", "0" and "1".
			Screen[] allScreens = Screen.AllScreens;
			for (int i = 0; i < allScreens.Length; i++)
			{
				dictionary.Add(i.ToString(), string.Format(CultureInfo.CurrentCulture, Strings.ValueScreen, i + 1));
			}
			return dictionary;
		}

		private static Dictionary<string, string> GetMarqueeScreenCompatibilityModes()
		{
			// Keys are enum member names. Renaming a MarqueeScreenCompatibilityMode member changes
			// the key that item.Value carries.
			return new Dictionary<string, string>
			{
				{
					MarqueeScreenCompatibilityMode.None.ToString(),
					Strings.ValueNone
				},
				{
					MarqueeScreenCompatibilityMode.HalfSizeStretched.ToString(),
					Strings.ValueHalfSizeStretched
				},
				{
					MarqueeScreenCompatibilityMode.ThirdSizeStretched.ToString(),
					Strings.ValueThirdSizeStretched
				},
				{
					MarqueeScreenCompatibilityMode.BottomHalfCutOff.ToString(),
					Strings.ValueBottomHalfCutOff
				},
				{
					MarqueeScreenCompatibilityMode.TopHalfCutOff.ToString(),
					Strings.ValueTopHalfCutOff
				},
				{
					MarqueeScreenCompatibilityMode.BottomTwoThirdsCutOff.ToString(),
					Strings.ValueBottomTwoThirdsCutOff
				},
				{
					MarqueeScreenCompatibilityMode.TopTwoThirdsCutOff.ToString(),
					Strings.ValueTopTwoThirdsCutOff
				},
				{
					MarqueeScreenCompatibilityMode.TopAndBottomOneThirdCutOff.ToString(),
					Strings.ValueTopAndBottomOneThirdCutOff
				}
			};
		}

		/// <summary>
		/// Keys are seconds, as the labels show: "30" is thirty seconds and "600" is ten minutes.
		/// </summary>
		private static Dictionary<string, string> GetAttractModeDelays()
		{
			return new Dictionary<string, string>
			{
				{
					30.ToString(),
					Strings.Value30Seconds
				},
				{
					60.ToString(),
					Strings.Value1Minute
				},
				{
					120.ToString(),
					Strings.Value2Minutes
				},
				{
					180.ToString(),
					Strings.Value3Minutes
				},
				{
					300.ToString(),
					Strings.Value5Minutes
				},
				{
					600.ToString(),
					Strings.Value10Minutes
				}
			};
		}

		/// <summary>
		/// Eleven entries from 0 to 100 in steps of ten. The labels are literal percent strings and
		/// are not passed through Strings or a culture.
		/// </summary>
		private static Dictionary<string, string> GetPercentagesInTens()
		{
			return new Dictionary<string, string>
			{
				{
					0.ToString(),
					"0%"
				},
				{
					10.ToString(),
					"10%"
				},
				{
					20.ToString(),
					"20%"
				},
				{
					30.ToString(),
					"30%"
				},
				{
					40.ToString(),
					"40%"
				},
				{
					50.ToString(),
					"50%"
				},
				{
					60.ToString(),
					"60%"
				},
				{
					70.ToString(),
					"70%"
				},
				{
					80.ToString(),
					"80%"
				},
				{
					90.ToString(),
					"90%"
				},
				{
					100.ToString(),
					"100%"
				}
			};
		}

		/// <summary>
		/// Offers more quality steps only when the reported RAM is large enough. Keys are the
		/// numbers 100 to 800 as strings, and labels run from lowest to highest.
		/// </summary>
		private static Dictionary<string, string> GetImageQualities()
		{
			Dictionary<string, string> dictionary;
			// The comparison is strict. Above the threshold there are five choices ("100" to
			// "800"), while at or below it only "100", "200" and "400" are offered. A stored "600"
			// or "800" then has no matching key.
			if (Root.TotalRam > 10000000000uL)
			{
				dictionary = new Dictionary<string, string>
				{
					{ 100.ToString(), Strings.ValueLowestFastest },
					{ 200.ToString(), Strings.ValueLowFaster },
					{ 400.ToString(), Strings.ValueMediumFast },
					{ 600.ToString(), Strings.ValueHighSlower },
					{ 800.ToString(), Strings.ValueHighestSlowest }
				};
			}
			else
			{
				dictionary = new Dictionary<string, string>
				{
					{ 100.ToString(), Strings.ValueLowestFastest },
					{ 200.ToString(), Strings.ValueLowFaster },
					{ 400.ToString(), Strings.ValueMediumFast }
				};
			}
			return dictionary;
		}

		private static Dictionary<string, string> GetFrameRates()
		{
			// Keys are frames per second. Entries are listed in insertion order, lowest first.
			return new Dictionary<string, string>
			{
				{
					15.ToString(),
					Strings.ValueFrameRate15
				},
				{
					30.ToString(),
					Strings.ValueFrameRate30
				},
				{
					50.ToString(),
					Strings.ValueFrameRate50
				},
				{
					60.ToString(),
					Strings.ValueFrameRate60
				},
				{
					72.ToString(),
					Strings.ValueFrameRate72
				},
				{
					75.ToString(),
					Strings.ValueFrameRate75
				},
				{
					100.ToString(),
					Strings.ValueFrameRate100
				},
				{
					120.ToString(),
					Strings.ValueFrameRate120
				},
				{
					144.ToString(),
					Strings.ValueFrameRate144
				},
				{
					200.ToString(),
					Strings.ValueFrameRate200
				}
			};
		}

		/// <summary>
		/// Builds 21 entries (0, 5, …, 100). Each label comes from formatting
		/// Strings.LabelPercentage with the number in the current culture, so the key "35" gets the
		/// label formatted from 35.
		/// </summary>
		private static Dictionary<string, string> GetPercentageLabelsInFives()
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			for (int i = 0; i <= 100; i += 5)
			{
				dictionary.Add(i.ToString(), string.Format(CultureInfo.CurrentCulture, Strings.LabelPercentage, i));
			}
			return dictionary;
		}

		/// <summary>
		/// Keys are fixed engine names, and only the labels come from Strings.
		/// </summary>
		private static Dictionary<string, string> GetVideoPlaybackEngines()
		{
			return new Dictionary<string, string>
			{
				{
					"VLC",
					Strings.ValueVlcRecommended
				},
				{
					"Windows Media Player",
					Strings.ValueWindowsMediaPlayerIssues
				}
			};
		}

		/// <summary>
		/// Keys are seconds, from ten seconds up to thirty minutes ("1800").
		/// </summary>
		private static Dictionary<string, string> GetThemeViewSwitchingTimes()
		{
			return new Dictionary<string, string>
			{
				{
					10.ToString(),
					Strings.Value10Seconds
				},
				{
					30.ToString(),
					Strings.Value30Seconds
				},
				{
					60.ToString(),
					Strings.Value1Minute
				},
				{
					120.ToString(),
					Strings.Value2Minutes
				},
				{
					180.ToString(),
					Strings.Value3Minutes
				},
				{
					300.ToString(),
					Strings.Value5Minutes
				},
				{
					600.ToString(),
					Strings.Value10Minutes
				},
				{
					1200.ToString(),
					Strings.Value20Minutes
				},
				{
					1800.ToString(),
					Strings.Value30Minutes
				}
			};
		}

		/// <summary>
		/// Keys are milliseconds from 1000 to 5000. The startup page parses them with int.Parse and
		/// stores the result directly.
		/// </summary>
		private static Dictionary<string, string> GetMinimumDisplayTimes()
		{
			return new Dictionary<string, string>
			{
				{
					1000.ToString(),
					Strings.Value1Second
				},
				{
					2000.ToString(),
					Strings.Value2Seconds
				},
				{
					3000.ToString(),
					Strings.Value3Seconds
				},
				{
					4000.ToString(),
					Strings.Value4Seconds
				},
				{
					5000.ToString(),
					Strings.Value5Seconds
				}
			};
		}

		/// <summary>
		/// Keys are seconds, from five seconds to five minutes ("300").
		/// </summary>
		private static Dictionary<string, string> GetAttractModeTimesPerMovement()
		{
			return new Dictionary<string, string>
			{
				{
					5.ToString(),
					Strings.Value5Seconds
				},
				{
					10.ToString(),
					Strings.Value10Seconds
				},
				{
					20.ToString(),
					Strings.Value20Seconds
				},
				{
					30.ToString(),
					Strings.Value30Seconds
				},
				{
					40.ToString(),
					Strings.Value40Seconds
				},
				{
					50.ToString(),
					Strings.Value50Seconds
				},
				{
					60.ToString(),
					Strings.Value1Minute
				},
				{
					120.ToString(),
					Strings.Value2Minutes
				},
				{
					300.ToString(),
					Strings.Value5Minutes
				}
			};
		}

		/// <summary>
		/// Keys are milliseconds from 10 to 70, in ascending order.
		/// </summary>
		private static Dictionary<string, string> GetAttractModeMaximumSpeeds()
		{
			return new Dictionary<string, string>
			{
				{
					10.ToString(),
					Strings.Value10Milliseconds
				},
				{
					20.ToString(),
					Strings.Value20Milliseconds
				},
				{
					30.ToString(),
					Strings.Value30Milliseconds
				},
				{
					40.ToString(),
					Strings.Value40Milliseconds
				},
				{
					50.ToString(),
					Strings.Value50Milliseconds
				},
				{
					60.ToString(),
					Strings.Value60Milliseconds
				},
				{
					70.ToString(),
					Strings.Value70Milliseconds
				}
			};
		}

		/// <summary>
		/// Keys are milliseconds added from 300 down to 100, the reverse order of
		/// GetAttractModeMaximumSpeeds.
		/// </summary>
		private static Dictionary<string, string> GetAttractModeMinimumSpeeds()
		{
			return new Dictionary<string, string>
			{
				{
					300.ToString(),
					Strings.Value300Milliseconds
				},
				{
					250.ToString(),
					Strings.Value250Milliseconds
				},
				{
					200.ToString(),
					Strings.Value200Milliseconds
				},
				{
					150.ToString(),
					Strings.Value150Milliseconds
				},
				{
					100.ToString(),
					Strings.Value100Milliseconds
				}
			};
		}

		private static Dictionary<string, string> GetImageGroups()
		{
			// ToDictionary is given a single selector, so the text it returns becomes the key and
			// the group name itself is the value. For a group with a matching ImageInfo, the key
			// reads "group [SystemName]"; otherwise the key is just the group. A repeated key
			// makes ToDictionary throw ArgumentException.
			return ImageGroups.GetList().ToDictionary(delegate(string group)
			{
				ImageInfo imageInfo = ImageInfo.FromCode(group, false);
				string empty = string.Empty;
				if (imageInfo != null)
				{
					empty = " [" + imageInfo.SystemName + "]";
				}
				return $"{group}{empty}";
			});
		}

		/// <summary>
		/// The same 21 keys as GetPercentageLabelsInFives, but with literal percent labels instead
		/// of the formatted Strings.LabelPercentage text.
		/// </summary>
		private static Dictionary<string, string> GetPercentagesInFives()
		{
			return new Dictionary<string, string>
			{
				{
					0.ToString(),
					"0%"
				},
				{
					5.ToString(),
					"5%"
				},
				{
					10.ToString(),
					"10%"
				},
				{
					15.ToString(),
					"15%"
				},
				{
					20.ToString(),
					"20%"
				},
				{
					25.ToString(),
					"25%"
				},
				{
					30.ToString(),
					"30%"
				},
				{
					35.ToString(),
					"35%"
				},
				{
					40.ToString(),
					"40%"
				},
				{
					45.ToString(),
					"45%"
				},
				{
					50.ToString(),
					"50%"
				},
				{
					55.ToString(),
					"55%"
				},
				{
					60.ToString(),
					"60%"
				},
				{
					65.ToString(),
					"65%"
				},
				{
					70.ToString(),
					"70%"
				},
				{
					75.ToString(),
					"75%"
				},
				{
					80.ToString(),
					"80%"
				},
				{
					85.ToString(),
					"85%"
				},
				{
					90.ToString(),
					"90%"
				},
				{
					95.ToString(),
					"95%"
				},
				{
					100.ToString(),
					"100%"
				}
			};
		}

		private static Dictionary<string, string> GetDefaultViews()
		{
			// Keys are fixed English view names and are what item.Value carries. Only the labels
			// are localized.
			return new Dictionary<string, string>
			{
				{
					"Discovery",
					Strings.LabelGameDiscoveryCenter
				},
				{
					"Platforms",
					Strings.LabelPlatforms
				},
				{
					"Platform Categories",
					Strings.LabelPlatformCategories
				},
				{
					"Playlists",
					Strings.LabelPlaylists
				},
				{
					"All Games",
					Strings.LabelAllGames
				},
				{
					"Genres",
					Strings.LabelGenresNoColon
				},
				{
					"Developers",
					Strings.LabelDevelopers
				},
				{
					"Publishers",
					Strings.LabelPublishers
				},
				{
					"Series",
					Strings.LabelSeriesNoColon
				},
				{
					"Statuses",
					Strings.LabelStatuses
				},
				{
					"Sources",
					Strings.LabelSources
				},
				{
					"Ratings",
					Strings.LabelRatings
				},
				{
					"Play Modes",
					Strings.LabelPlayModes
				},
				{
					"Regions",
					Strings.LabelRegions
				},
				{
					"Custom Filters",
					Strings.LabelCustomFilters
				}
			};
		}

		private static Dictionary<string, string> GetWheelMinimumSpeeds()
		{
			// Same keys as Get3dModelWheelMinimumSpeeds. Only the labels for 200 and 400 differ, marking which one
			// is the default.
			return new Dictionary<string, string>
			{
				{
					100.ToString(),
					Strings.ValueWheelMinimumSpeed100
				},
				{
					200.ToString(),
					Strings.ValueWheelMinimumSpeed200Default
				},
				{
					300.ToString(),
					Strings.ValueWheelMinimumSpeed300
				},
				{
					400.ToString(),
					Strings.ValueWheelMinimumSpeed400NotDefault
				},
				{
					500.ToString(),
					Strings.ValueWheelMinimumSpeed500
				},
				{
					600.ToString(),
					Strings.ValueWheelMinimumSpeed600
				},
				{
					700.ToString(),
					Strings.ValueWheelMinimumSpeed700
				}
			};
		}

		/// <summary>
		/// Same keys and labels as GetWheelMinimumSpeeds, except that 200 and 400 use the labels
		/// without default markers.
		/// </summary>
		private static Dictionary<string, string> Get3dModelWheelMinimumSpeeds()
		{
			return new Dictionary<string, string>
			{
				{
					100.ToString(),
					Strings.ValueWheelMinimumSpeed100
				},
				{
					200.ToString(),
					Strings.ValueWheelMinimumSpeed200
				},
				{
					300.ToString(),
					Strings.ValueWheelMinimumSpeed300
				},
				{
					400.ToString(),
					Strings.ValueWheelMinimumSpeed400
				},
				{
					500.ToString(),
					Strings.ValueWheelMinimumSpeed500
				},
				{
					600.ToString(),
					Strings.ValueWheelMinimumSpeed600
				},
				{
					700.ToString(),
					Strings.ValueWheelMinimumSpeed700
				}
			};
		}

		/// <summary>
		/// Shows a wait message, then clears LastGameId on every platform from the queued work
		/// rather than on the calling thread.
		/// </summary>
		private static void QueueClearLastGames()
		{
			App.MainViewModel.ShowMessage(Strings.MessagePleaseWait, null, allowClose: false, 0.5f, 0.34f, null, null);
			Threading.Queue(delegate
			{
				// Platforms is read into a local only for the null check. The loop reads
				// Root.DataManager.Platforms again.
				ConcurrentDictionary<string, PlatformBase> platforms = Root.DataManager.Platforms;
				if (platforms != null)
				{
					foreach (PlatformBase value in Root.DataManager.Platforms.Values)
					{
						value.LastGameId = null;
					}
				}
			});
		}

		private static void QueueClearLastPlatform()
		{
			App.MainViewModel.ShowMessage(Strings.MessagePleaseWait, null, allowClose: false, 0.5f, 0.34f, null, null);
			Threading.Queue(delegate
			{
				// Only the global BigBox settings object is changed. A null result leaves nothing
				// to clear.
				BigBoxSettings settings = Root.DataManager.GetGlobalBigBoxSettings();
				if (settings != null)
				{
					settings.LastPlatform = null;
				}
			});
		}

		/// <summary>
		/// Pass showWait false when a caller has already shown a wait message. The method then
		/// neither shows nor hides one, as RefreshAllImages does.
		/// </summary>
		public static void RefreshCoverFlowImages(bool showWait = true)
		{
			if (showWait)
			{
				App.MainViewModel.ShowMessage(Strings.MessagePleaseWait, null, allowClose: false, 0.5f, 0.34f, null, null);
			}
			Threading.Queue(delegate
			{
				// Clears the cached cover flow images, in memory and on disk (the image groups' folders that
				// force-populate writes and the boxes view reads), so they have to be built again.
				CoverFlowImageCache.ClearAll();
				// Enumerates every file, in all subfolders, of each image group's folder under the
				// BigBox images cache folder.
				foreach (string file in ImageGroups.GetList().SelectMany(group => Paths.GetFolderFiles(Path.Combine(Paths.GetBigBoxImagesCacheFolderPath(), group), "*", SearchOption.AllDirectories)))
				{
					// A file that cannot be deleted is logged and skipped, so one failure does not
					// stop the remaining deletions.
					try
					{
						File.Delete(file);
					}
					catch (Exception ex)
					{
						Root.Logging.PublishIgnoredException(ex, null);
					}
				}
				// The popup is hidden only when this call showed it, so a message owned by the
				// caller stays up.
				if (showWait)
					Threading.Invoke(() => App.MainViewModel.HidePopup(), DispatcherPriority.Input);
			});
		}

		/// <summary>
		/// Clears the thumbnail cache on the queue behind a wait message.
		/// </summary>
		public static void RefreshThumbnailImages()
		{
			App.MainViewModel.ShowMessage(Strings.MessagePleaseWait, null, allowClose: false, 0.5f, 0.34f, null, null);
			Threading.Queue(delegate
			{
				ThumbnailManager.Clear();
				// The wait message closes when the work is done.
				Threading.Invoke(() => App.MainViewModel.HidePopup(), DispatcherPriority.Input);
			});
		}

		// Deletes the cached platform wheel images (.bbflow-Platform-*), as saving the options does.
		private static void RefreshPlatformWheelImages()
		{
			App.MainViewModel.ShowMessage(Strings.MessagePleaseWait, null, allowClose: false, 0.5f, 0.34f, null, null);
			Threading.Queue(delegate
			{
				// Only the top level of the cache folder is searched, so files in image group
				// subfolders are untouched here. RefreshCoverFlowImages handles those.
				foreach (string file in Paths.GetFolderFiles(Paths.GetBigBoxImagesCacheFolderPath(), ".bbflow-Platform-*", SearchOption.TopDirectoryOnly))
				{
					try
					{
						File.Delete(file);
					}
					catch (Exception ex)
					{
						Root.Logging.PublishIgnoredException(ex, null);
					}
				}
				// The wait message closes when the work is done.
				Threading.Invoke(() => App.MainViewModel.HidePopup(), DispatcherPriority.Input);
			});
		}

		/// <summary>
		/// Combines the three image refreshes. The wait message shown and later hidden by
		/// RefreshPlatformWheelImages is the only one, because the cover flow refresh is told not
		/// to show its own.
		/// </summary>
		private static void RefreshAllImages()
		{
			RefreshPlatformWheelImages();
			// Passing false stops this call from showing a second message or hiding the popup
			// itself.
			RefreshCoverFlowImages(false);
			Threading.Queue(delegate
			{
				ThumbnailManager.Clear();
			});
		}

		/// <summary>
		/// Queued counterpart of ResetPlatformPlaylistThemes: it shows a wait message and empties
		/// BigBoxTheme on every platform and playlist, and it does not check m_BuildingViewsPage.
		/// </summary>
		private static void QueueResetPlatformPlaylistThemes()
		{
			App.MainViewModel.ShowMessage(Strings.MessagePleaseWait, null, allowClose: false, 0.5f, 0.34f, null, null);
			Threading.Queue(delegate
			{
				ConcurrentDictionary<string, PlatformBase> platforms = Root.DataManager.Platforms;
				if (platforms != null)
				{
					foreach (PlatformBase value in Root.DataManager.Platforms.Values)
					{
						value.BigBoxTheme = string.Empty;
					}
				}
				// Unlike Platforms above, Playlists is used without a null check.
				foreach (Playlist value2 in Root.DataManager.Playlists.Values)
				{
					value2.BigBoxTheme = string.Empty;
				}
			});
		}

		private static void ClearLastGames()
		{
			// This is the direct version of QueueClearLastGames. It shows no message, queues nothing, and
			// also tolerates a null DataManager.
			ConcurrentDictionary<string, PlatformBase> platforms = Root.DataManager?.Platforms;
			if (platforms == null)
			{
				return;
			}
			foreach (PlatformBase value in Root.DataManager.Platforms.Values)
			{
				value.LastGameId = null;
			}
		}

		private static void ClearLastPlatform()
		{
			// This is the direct version of QueueClearLastPlatform, and it also tolerates a null
			// DataManager.
			BigBoxSettings settings = Root.DataManager?.GetGlobalBigBoxSettings();
			if (settings != null)
			{
				settings.LastPlatform = null;
			}
		}

		/// <summary>
		/// Runs on the calling thread without a wait message, unlike
		/// QueueResetPlatformPlaylistThemes.
		/// </summary>
		public static void ResetPlatformPlaylistThemes()
		{
			// When m_BuildingViewsPage is true, no theme is touched.
			if (m_BuildingViewsPage)
			{
				return;
			}
			// Every platform's and every playlist's BigBoxTheme is set to an empty string.
			foreach (PlatformBase value in Root.DataManager.Platforms.Values)
			{
				value.BigBoxTheme = string.Empty;
			}
			foreach (Playlist value2 in Root.DataManager.Playlists.Values)
			{
				value2.BigBoxTheme = string.Empty;
			}
		}

		/// <summary>
		/// Does nothing when there is no main view model. Otherwise it shows a message and then a
		/// ForcePopulateViewModel popup whose work delegate populates cached media game by game.
		/// </summary>
		private static void ForcePopulateMissingMedia(bool usedef)
		{
			if (App.MainViewModel == null)
			{
				return;
			}
			App.MainViewModel.ShowMessage(Strings.MessageProcessingMissingMedia, null, allowClose: false, 0.5f, 0.34f, null, null);
			App.MainViewModel.ShowPopup(new ForcePopulateViewModel(Strings.MessageProcessingMissingMedia, delegate(Action<int, int> key, Func<bool> pred)
			{
				// ToList takes a snapshot, so the loop walks a fixed list and its count stays the
				// same for every progress call.
				List<GameBase> list = Root.DataManager.Games.Values.ToList();
				int num = 0;
				// key is called with (done, total) before the first game and after each one. For
				// three games the calls are (0,3), (1,3), (2,3) and (3,3).
				key(0, list.Count);
				// Cast<Game> requires every entry to be a Game. Any other GameBase throws
				// InvalidCastException when the loop reaches it.
				foreach (Game item in list.Cast<Game>())
				{
					// pred is checked before each game, and the loop stops at the first true
					// result. A game already being processed finishes first.
					if (pred())
					{
						break;
					}
					// usedef picks between passing "Default Args" and passing null as the third
					// argument.
					ThumbnailManager.ForcePopulateCacheForGame(item, saveRegistry: true, usedef ? "Default Args" : null);
					num++;
					key(num, list.Count);
				}
				// SaveGames is posted at Background priority after the loop ends, whether it ran
				// to the end or stopped early through pred.
				Threading.Invoke(delegate
				{
					Root.DataManager.SaveGames();
				}, DispatcherPriority.Background);
			}, false));
		}

		/// <summary>
		/// Hands the PopulateGameWheelImages method to the popup as its work delegate, with true as
		/// its third argument.
		/// </summary>
		private static void ForcePopulateAllGameWheelImages()
		{
			App.MainViewModel.ShowPopup(new ForcePopulateViewModel(Strings.MessageForcePopulateGameWheelImages, PopulateGameWheelImages, true));
		}

		private static void PopulateGameWheelImages(Action<int, int> key, Func<bool> pred)
		{
			// Same loop as ForcePopulateMissingMedia but always with "Clear Logos". The save is posted at Input
			// priority rather than Background.
			List<GameBase> list = Root.DataManager.Games.Values.ToList();
			int num = 0;
			key(0, list.Count);
			foreach (Game item in list.Cast<Game>())
			{
				if (pred())
				{
					break;
				}
				ThumbnailManager.ForcePopulateCacheForGame(item, saveRegistry: true, "Clear Logos");
				num++;
				key(num, list.Count);
			}
			Threading.Invoke(delegate
			{
				Root.DataManager.SaveGames();
			}, DispatcherPriority.Input);
		}

		/// <summary>
		/// Same shape as ForcePopulateAllGameWheelImages, with the cover flow message and
		/// PopulateCoverFlowImages as the work delegate.
		/// </summary>
		private static void ForcePopulateAllCoverFlowImages()
		{
			App.MainViewModel.ShowPopup(new ForcePopulateViewModel(Strings.MessageForcePopulateCoverFlowImages, PopulateCoverFlowImages, true));
		}
	}
}
