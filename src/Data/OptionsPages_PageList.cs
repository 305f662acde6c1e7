/*
 * Builds four named pages of option items, each item tying a label to one property of a live
 * settings object. Most check-box and list items carry three delegates: a getter that reads the
 * property from a separate defaults object, a save delegate that copies the item's Value into
 * settings, and a load lambda that copies the settings property back into the item. The delegates
 * are closures over the two objects passed in, so when they finally run they see whatever those
 * objects hold then, not a snapshot taken while the pages were built. Boolean properties go
 * through check-box items, and the two integer properties go through list items that hold text and
 * convert with ToString and int.Parse. The Locking page passes no defaults getter, so only the
 * other pages ever read the defaults object.
 */
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.Data;

/// <summary>
/// Has no fields and no state of its own. Each call builds new page and item objects, so pages from
/// separate calls share only the settings and defaults objects they were given.
/// </summary>
public static class OptionsPages
{
	/// <summary>
	/// Returns the pages in the order General, Views, Filters, Locking, and each page's items keep
	/// the order they are written in. While building, the arguments are only captured by lambdas
	/// and never dereferenced, so a null settings or defaults does not fail here. The
	/// NullReferenceException would come later, the first time one of the captured delegates runs.
	/// The defaults object is only read, by default getters. The settings object is read by load
	/// lambdas and written by save delegates.
	/// </summary>
	public static OptionsPage[] GetOptionsPageList(BigBoxSettings settings, BigBoxSettings defaults)
	{
		// The explicit length 4 must equal the number of pages in the initializer, or the code
		// does not compile. Adding or removing a page therefore means changing this number as
		// well.
		return new OptionsPage[4]
		{
			new OptionsPage
			{
				// The first item below is built from only two values, a static member of the
				// settings type and a string literal, and gets no delegates. Nothing in this file
				// reads or writes a settings property through it.
				Name = "General",
				Items = new List<IOptionItem>
				{
					new OptionsListItem(BigBoxSettings.StrResNumThreads, "LabelBackgroundImage"),
					new OptionsCheckBoxItem("Start fullscreen", () => defaults.StartFullScreen, delegate(OptionsCheckBoxItem i)
					{
						// Shape of every check box that has a default: the label, then a getter
						// over defaults, then a save delegate that copies i.Value into settings,
						// then a load lambda that copies the setting into i.Value. All three must
						// name the same property. An entry edited in only one place would show one
						// property's default while reading or writing another.
						settings.StartFullScreen = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.StartFullScreen),
					new OptionsCheckBoxItem("Auto-advance based on input type", () => defaults.AutoDisableMouseWhenControllerDetected, delegate(OptionsCheckBoxItem i)
					{
						// This flag and the one below are separate booleans. Setting one here does
						// not change the other, so this list enforces no dependency between
						// auto-advance and advancing back.
						settings.AutoDisableMouseWhenControllerDetected = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AutoDisableMouseWhenControllerDetected),
					new OptionsCheckBoxItem("When auto-advance enabled on another input type, advance back to this type", () => defaults.RestoreOriginalMousePointerState, delegate(OptionsCheckBoxItem i)
					{
						// The lambdas capture the settings object itself, not its current values.
						// If other code changes RestoreOriginalMousePointerState, the next load
						// puts the new value into the item.
						settings.RestoreOriginalMousePointerState = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.RestoreOriginalMousePointerState),
					new OptionsCheckBoxItem("Show mouse cursor at top-left corner of screen when mouse enabled", () => defaults.ShowMousePointerWhenVisible, delegate(OptionsCheckBoxItem i)
					{
						// Only the flag is stored here. Where the cursor is drawn, and when, is
						// decided by whatever code reads ShowMousePointerWhenVisible from
						// settings.
						settings.ShowMousePointerWhenVisible = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowMousePointerWhenVisible),
					new OptionsCheckBoxItem("Show mouse cursor when input type changes", () => defaults.AutoShowPointerWhenMouseUsed, delegate(OptionsCheckBoxItem i)
					{
						// Like every check box on this page, the save delegate assigns the item's
						// Value unconditionally. Saving an unchanged item writes the same boolean
						// back, which leaves the setting as it was.
						settings.AutoShowPointerWhenMouseUsed = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AutoShowPointerWhenMouseUsed),
					new OptionsCheckBoxItem("Show notifications", () => defaults.ShowNotifications, delegate(OptionsCheckBoxItem i)
					{
						// Last item of General. Adding an entry after it needs a comma after this
						// closing parenthesis, as the collection initializer requires.
						settings.ShowNotifications = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowNotifications)
				}
			},
			new OptionsPage
			{
				Name = "Views",
				Items = new List<IOptionItem>
				{
					new OptionsCheckBoxItem("Smooth animation when scrolling games", () => defaults.WheelEasing, delegate(OptionsCheckBoxItem i)
					{
						// Views has the most items of the four pages. Every entry follows the same
						// three-delegate shape, except the two integer settings, which use list
						// items holding text.
						settings.WheelEasing = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.WheelEasing),
					new OptionsCheckBoxItem("Use 3D model Cover Flow", () => defaults.Use3dModelCoverFlow, delegate(OptionsCheckBoxItem i)
					{
						// Cover Flow and Image view each have their own 3D-model flag. Turning one
						// on does not touch the other.
						settings.Use3dModelCoverFlow = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.Use3dModelCoverFlow),
					new OptionsCheckBoxItem("Use 3D model for Image view", () => defaults.Use3dModelImageView, delegate(OptionsCheckBoxItem i)
					{
						// The default comes from defaults.Use3dModelImageView when the getter is
						// called, not when this item is built. A defaults object changed
						// afterwards is therefore reflected.
						settings.Use3dModelImageView = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.Use3dModelImageView),
					new OptionsCheckBoxItem("Keep game notes scrolling", () => defaults.ScrollGameNotes, delegate(OptionsCheckBoxItem i)
					{
						// Notes scrolling and details scrolling are independent flags stored in
						// ScrollGameNotes and ScrollGameDetails.
						settings.ScrollGameNotes = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ScrollGameNotes),
					new OptionsCheckBoxItem("Keep game details scrolling", () => defaults.ScrollGameDetails, delegate(OptionsCheckBoxItem i)
					{
						// The load lambda is an assignment, so running it overwrites whatever
						// Value the item held, including any unsaved change.
						settings.ScrollGameDetails = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ScrollGameDetails),
					new OptionsListItem("ModelWheelMinimumSpeed", () => defaults.ModelWheelMinimumSpeed.ToString(), delegate(OptionsListItem i)
					{
						// The list item holds its value as text, so saving parses it. A Value of
						// "25" stores 25, and loading turns 25 back into "25". int.Parse throws
						// FormatException for text that is not an integer, OverflowException for
						// values outside the Int32 range, and ArgumentNullException for null.
						// There is no catch here, so the exception reaches whoever runs this save
						// delegate. ToString and int.Parse both use the current culture, so the
						// round trip agrees as long as the culture does not change between them.
						settings.ModelWheelMinimumSpeed = int.Parse(i.Value);
					}, (OptionsListItem i) => i.Value = settings.ModelWheelMinimumSpeed.ToString()),
					new OptionsListItem("BackgroundFade", () => defaults.BackgroundFade.ToString(), delegate(OptionsListItem i)
					{
						// The default getter also returns text, via ToString. The default
						// therefore comes in the same string form the load lambda produces, and
						// the same parsing rules apply when saving.
						settings.BackgroundFade = int.Parse(i.Value);
					}, (OptionsListItem i) => i.Value = settings.BackgroundFade.ToString()),
					new OptionsCheckBoxItem("Show game details title panel", () => defaults.ShowGamesListTitle, delegate(OptionsCheckBoxItem i)
					{
						// The title panel and the title itself are stored as two separate flags,
						// ShowGamesListTitle and ShowGameTitle, and nothing here couples them.
						settings.ShowGamesListTitle = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGamesListTitle),
					new OptionsCheckBoxItem("Show game details title", () => defaults.ShowGameTitle, delegate(OptionsCheckBoxItem i)
					{
						// This entry starts a long run of details flags, one per game field. Each
						// stores only whether that field is shown and copies nothing else.
						settings.ShowGameTitle = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameTitle),
					new OptionsCheckBoxItem("Show game details platform", () => defaults.ShowGamePlatform, delegate(OptionsCheckBoxItem i)
					{
						// The same triple pattern applies: the default from
						// defaults.ShowGamePlatform, then save and load against
						// settings.ShowGamePlatform.
						settings.ShowGamePlatform = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGamePlatform),
					new OptionsCheckBoxItem("Show game details developer", () => defaults.ShowGameDeveloper, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameDeveloper = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameDeveloper),
					new OptionsCheckBoxItem("Show game details publisher", () => defaults.ShowGamePublisher, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGamePublisher = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGamePublisher),
					new OptionsCheckBoxItem("Show game details file name", () => defaults.ShowGameFileName, delegate(OptionsCheckBoxItem i)
					{
						// The label says file name, and the property is ShowGameFileName. Label
						// and property must be kept in step by hand, because nothing links them.
						settings.ShowGameFileName = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameFileName),
					new OptionsCheckBoxItem("Show game details version", () => defaults.ShowGameVersion, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameVersion = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameVersion),
					new OptionsCheckBoxItem("Show game details release date", () => defaults.ShowGameReleaseDate, delegate(OptionsCheckBoxItem i)
					{
						// Only a boolean is stored. How the release date is formatted is not
						// decided in this list.
						settings.ShowGameReleaseDate = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameReleaseDate),
					new OptionsCheckBoxItem("Show game details star rating", () => defaults.ShowGameStarRating, delegate(OptionsCheckBoxItem i)
					{
						// Showing the star rating in details is separate from the set-star-rating
						// menu flag further down (ShowGameMenuStarRating).
						settings.ShowGameStarRating = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameStarRating),
					new OptionsCheckBoxItem("Show game details genres", () => defaults.ShowGameGenres, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameGenres = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameGenres),
					new OptionsCheckBoxItem("Show game details series", () => defaults.ShowGameSeries, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameSeries = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameSeries),
					new OptionsCheckBoxItem("Show game details play mode", () => defaults.ShowGamePlayMode, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGamePlayMode = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGamePlayMode),
					new OptionsCheckBoxItem("Show game details region", () => defaults.ShowGameRegion, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameRegion = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameRegion),
					new OptionsCheckBoxItem("Show game details status", () => defaults.ShowGameStatus, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameStatus = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameStatus),
					new OptionsCheckBoxItem("Show game details source", () => defaults.ShowGameSource, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameSource = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameSource),
					new OptionsCheckBoxItem("Show game details installed status", () => defaults.ShowGameInstalled, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameInstalled = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameInstalled),
					new OptionsCheckBoxItem("Show game details custom fields", () => defaults.ShowGameCustomFields, delegate(OptionsCheckBoxItem i)
					{
						// The custom fields are controlled as a group by this one flag, not one
						// flag per field.
						settings.ShowGameCustomFields = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameCustomFields),
					new OptionsCheckBoxItem("Show game details last played", () => defaults.ShowGameLastPlayed, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameLastPlayed = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameLastPlayed),
					new OptionsCheckBoxItem("Show game details play count", () => defaults.ShowGamePlayCount, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGamePlayCount = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGamePlayCount),
					new OptionsCheckBoxItem("Show game details play time", () => defaults.ShowGamePlayTime, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGamePlayTime = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGamePlayTime),
					new OptionsCheckBoxItem("Show game details notes", () => defaults.ShowGameNotes, delegate(OptionsCheckBoxItem i)
					{
						// The notes shown in details are governed by this flag. Whether they
						// scroll is the separate ScrollGameNotes flag earlier on this page.
						settings.ShowGameNotes = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameNotes),
					new OptionsCheckBoxItem("Show game details is favorite", () => defaults.ShowGameFavorite, delegate(OptionsCheckBoxItem i)
					{
						// Showing the favorite state in details is independent of the Filters page
						// flags that place favorites first or mark them with a star.
						settings.ShowGameFavorite = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameFavorite),
					new OptionsCheckBoxItem("Show game details is completed", () => defaults.ShowGameCompleted, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameCompleted = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameCompleted),
					new OptionsCheckBoxItem("Show game details is portable", () => defaults.ShowGamePortable, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGamePortable = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGamePortable),
					new OptionsCheckBoxItem("Show game details rating", () => defaults.ShowGameRating, delegate(OptionsCheckBoxItem i)
					{
						// ShowGameRating and ShowGameStarRating are two distinct properties with
						// similar labels. Swapping them when editing would bind the wrong setting.
						settings.ShowGameRating = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameRating),
					new OptionsCheckBoxItem("Show game details is broken", () => defaults.ShowGameBroken, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameBroken = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameBroken),
					new OptionsCheckBoxItem("Show game menu title", () => defaults.ShowGameMenuTitle, delegate(OptionsCheckBoxItem i)
					{
						// From here on, the flags cover game menu entries rather than details
						// fields. They still sit in the same Views list, with no separate page.
						settings.ShowGameMenuTitle = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuTitle),
					new OptionsCheckBoxItem("Show game menu play", () => defaults.ShowGameMenuPlay, delegate(OptionsCheckBoxItem i)
					{
						// Each menu flag stores only whether that entry is offered. The action
						// itself is carried out elsewhere.
						settings.ShowGameMenuPlay = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuPlay),
					new OptionsCheckBoxItem("Show game menu configure", () => defaults.ShowGameMenuConfigure, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameMenuConfigure = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuConfigure),
					new OptionsCheckBoxItem("Show game menu launch with", () => defaults.ShowGameMenuLaunchWith, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameMenuLaunchWith = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuLaunchWith),
					new OptionsCheckBoxItem("Show game menu additional applications", () => defaults.ShowGameMenuAdditionalApplications, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameMenuAdditionalApplications = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuAdditionalApplications),
					new OptionsCheckBoxItem("Show game menu additional documents", () => defaults.ShowGameMenuAdditionalDocuments, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameMenuAdditionalDocuments = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuAdditionalDocuments),
					new OptionsCheckBoxItem("Show game menu set star rating", () => defaults.ShowGameMenuStarRating, delegate(OptionsCheckBoxItem i)
					{
						// This is the menu entry for setting a star rating. The Locking page has
						// its own AllowSettingStarRatingsWhileLocked flag, and nothing in this
						// file combines the two.
						settings.ShowGameMenuStarRating = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuStarRating),
					new OptionsCheckBoxItem("Show game menu play music", () => defaults.ShowGameMenuPlayMusic, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameMenuPlayMusic = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuPlayMusic),
					new OptionsCheckBoxItem("Show game menu play video", () => defaults.ShowGameMenuPlayVideo, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameMenuPlayVideo = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuPlayVideo),
					new OptionsCheckBoxItem("Show game menu MAME high scores", () => defaults.ShowGameMenuMameHighScores, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameMenuMameHighScores = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuMameHighScores),
					new OptionsCheckBoxItem("Show game menu achievements", () => defaults.ShowGameMenuAchievements, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameMenuAchievements = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuAchievements),
					new OptionsCheckBoxItem("Show game menu view manual", () => defaults.ShowGameMenuViewManual, delegate(OptionsCheckBoxItem i)
					{
						// The same save and load pairing as above, against ShowGameMenuViewManual.
						settings.ShowGameMenuViewManual = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuViewManual),
					new OptionsCheckBoxItem("Show game menu open game files folder", () => defaults.ShowGameMenuOpenFolder, delegate(OptionsCheckBoxItem i)
					{
						// Opening the game files folder and opening the image folder are separate
						// flags. Each has a matching allow-while-locked flag on the Locking page.
						settings.ShowGameMenuOpenFolder = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuOpenFolder),
					new OptionsCheckBoxItem("Show game menu open image folder", () => defaults.ShowGameMenuOpenImagesFolder, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowGameMenuOpenImagesFolder = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuOpenImagesFolder),
					new OptionsCheckBoxItem("Show game menu open DOSBox (when applicable)", () => defaults.ShowGameMenuOpenDosBox, delegate(OptionsCheckBoxItem i)
					{
						// The "(when applicable)" in the label is not checked here. This entry
						// only stores the boolean, and the applicability test belongs to whatever
						// reads ShowGameMenuOpenDosBox.
						settings.ShowGameMenuOpenDosBox = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuOpenDosBox),
					new OptionsCheckBoxItem("Show game menu open ScummVM (when applicable)", () => defaults.ShowGameMenuOpenScummVm, delegate(OptionsCheckBoxItem i)
					{
						// As with DOSBox, only the flag is stored. The condition named in the
						// label is not evaluated in this list.
						settings.ShowGameMenuOpenScummVm = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuOpenScummVm),
					new OptionsCheckBoxItem("Show game menu open emulator (when applicable)", () => defaults.ShowGameMenuOpenEmulator, delegate(OptionsCheckBoxItem i)
					{
						// This flag is independent of AllowOpeningEmulatorsWhileLocked on the
						// Locking page.
						settings.ShowGameMenuOpenEmulator = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuOpenEmulator),
					new OptionsCheckBoxItem("Show additional RetroArch netplay menu options (when applicable)", () => defaults.ShowRetroArchNetplayOptions, delegate(OptionsCheckBoxItem i)
					{
						// The netplay menu options flag is stored on its own. The netplay browser
						// has a separate allow-while-locked flag on the Locking page.
						settings.ShowRetroArchNetplayOptions = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowRetroArchNetplayOptions),
					new OptionsCheckBoxItem("Show game menu images fullscreen", () => defaults.ShowGameMenuViewImagesFullscreen, delegate(OptionsCheckBoxItem i)
					{
						// Unlike StartFullScreen on the General page, this flag is about the
						// image-viewing menu entry, not the window.
						settings.ShowGameMenuViewImagesFullscreen = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowGameMenuViewImagesFullscreen),
					new OptionsCheckBoxItem("Hide auto-generated playlists from Playlists view", () => defaults.HideAutoGeneratedPlaylistsFromPlaylistsView, delegate(OptionsCheckBoxItem i)
					{
						settings.HideAutoGeneratedPlaylistsFromPlaylistsView = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.HideAutoGeneratedPlaylistsFromPlaylistsView)
				}
			},
			new OptionsPage
			{
				Name = "Filters",
				Items = new List<IOptionItem>
				{
					new OptionsCheckBoxItem("Show filters title panel", () => defaults.ShowFiltersListTitle, delegate(OptionsCheckBoxItem i)
					{
						// Filters is the shortest page, and all five of its entries are check
						// boxes with defaults.
						settings.ShowFiltersListTitle = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowFiltersListTitle),
					new OptionsCheckBoxItem("Show recent games filter", () => defaults.ShowRecentGames, delegate(OptionsCheckBoxItem i)
					{
						// Recent and favorite filters each have their own flag. Either or both may
						// be off.
						settings.ShowRecentGames = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowRecentGames),
					new OptionsCheckBoxItem("Show favorite games filter", () => defaults.ShowFavoriteGames, delegate(OptionsCheckBoxItem i)
					{
						settings.ShowFavoriteGames = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowFavoriteGames),
					new OptionsCheckBoxItem("Show favorited games first in games list", () => defaults.ShowFavoritedGamesFirst, delegate(OptionsCheckBoxItem i)
					{
						// This flag and the star flag below are independent of the
						// ShowFavoriteGames filter flag above, so favorites can be ordered first
						// even with that filter hidden.
						settings.ShowFavoritedGamesFirst = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowFavoritedGamesFirst),
					new OptionsCheckBoxItem("Show star next to favorites in games list", () => defaults.ShowStarNextToFavoritedGames, delegate(OptionsCheckBoxItem i)
					{
						// Last item of Filters. Its save and load lambdas follow the same pattern
						// as the rest.
						settings.ShowStarNextToFavoritedGames = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.ShowStarNextToFavoritedGames)
				}
			},
			new OptionsPage
			{
				Name = "Locking",
				Items = new List<IOptionItem>
				{
					new OptionsCheckBoxItem("When locked, allow exiting with Windows key + Ctrl + Q", delegate(OptionsCheckBoxItem i)
					{
						// Locking items use a three-argument constructor: the label, the save
						// delegate and the load lambda, with no defaults getter. This page is the
						// only one that never refers to defaults.
						settings.AllowExitWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowExitWhileLocked),
					new OptionsCheckBoxItem("When locked, allow sleeping with Windows key + Ctrl + S", delegate(OptionsCheckBoxItem i)
					{
						// Each locked-mode permission is its own boolean in settings. Allowing one
						// never implies another in this list.
						settings.AllowSleepWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowSleepWhileLocked),
					new OptionsCheckBoxItem("When locked, allow rebooting with Windows key + Ctrl + R", delegate(OptionsCheckBoxItem i)
					{
						// Only the permission flag is stored. The key combination appears only in
						// the label text and is not bound here.
						settings.AllowRebootWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowRebootWhileLocked),
					new OptionsCheckBoxItem("When locked, allow shutting down with Windows key + Ctrl + K", delegate(OptionsCheckBoxItem i)
					{
						// The same save and load pairing as the other Locking entries, against
						// AllowShutDownWhileLocked.
						settings.AllowShutDownWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowShutDownWhileLocked),
					new OptionsCheckBoxItem("When locked, allow navigating to the Game Discovery Center with Windows key + Ctrl + S", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowNavigateToGameDiscoveryCenterWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowNavigateToGameDiscoveryCenterWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's All Games checkbox", delegate(OptionsCheckBoxItem i)
					{
						// From here through Regions, each filter category has its own allow flag,
						// starting with the All Games checkbox.
						settings.AllowChangeFilterAllGamesWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterAllGamesWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's Platforms checkboxes", delegate(OptionsCheckBoxItem i)
					{
						// Platforms and Platform Categories are separate flags. Allowing one
						// leaves the other as stored.
						settings.AllowChangeFilterPlatformsWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterPlatformsWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's Platform Categories checkboxes", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowChangeFilterPlatformCategoriesWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterPlatformCategoriesWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's Playlists checkboxes", delegate(OptionsCheckBoxItem i)
					{
						// A maintainer adding a filter category must add a property on the
						// settings type and an entry here, naming it in both delegates.
						settings.AllowChangeFilterPlaylistsWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterPlaylistsWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's Genres checkboxes", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowChangeFilterGenresWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterGenresWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's Developers checkboxes", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowChangeFilterDevelopersWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterDevelopersWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's Publishers checkboxes", delegate(OptionsCheckBoxItem i)
					{
						// The same pattern holds: save copies i.Value into
						// AllowChangeFilterPublishersWhileLocked, and load copies it back.
						settings.AllowChangeFilterPublishersWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterPublishersWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's Series checkboxes", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowChangeFilterSeriesWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterSeriesWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's Statuses checkboxes", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowChangeFilterStatusesWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterStatusesWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's Sources checkboxes", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowChangeFilterSourcesWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterSourcesWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's Ratings checkboxes", delegate(OptionsCheckBoxItem i)
					{
						// Ratings here refers to the filter checkboxes. Setting star ratings has
						// its own flag, AllowSettingStarRatingsWhileLocked, below.
						settings.AllowChangeFilterRatingsWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterRatingsWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's Play Modes checkboxes", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowChangeFilterPlayModesWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterPlayModesWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the game list filter's Regions checkboxes", delegate(OptionsCheckBoxItem i)
					{
						// Regions is the last filter category on this page.
						settings.AllowChangeFilterRegionsWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeFilterRegionsWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the View", delegate(OptionsCheckBoxItem i)
					{
						// Changing the View and changing the image type combo box are two separate
						// permissions.
						settings.AllowChangeViewWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeViewWhileLocked),
					new OptionsCheckBoxItem("When locked, allow changing the image type combo box", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowChangeImageTypeWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowChangeImageTypeWhileLocked),
					new OptionsCheckBoxItem("When locked, allow setting star ratings", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowSettingStarRatingsWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowSettingStarRatingsWhileLocked),
					new OptionsCheckBoxItem("When locked, allow opening game folders", delegate(OptionsCheckBoxItem i)
					{
						// Opening game folders and opening image folders are stored in two
						// properties, matching the two separate menu flags on the Views page.
						settings.AllowOpeningGameFoldersWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowOpeningGameFoldersWhileLocked),
					new OptionsCheckBoxItem("When locked, allow opening game image folders", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowOpeningGameImageFoldersWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowOpeningGameImageFoldersWhileLocked),
					new OptionsCheckBoxItem("When locked, allow opening emulators", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowOpeningEmulatorsWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowOpeningEmulatorsWhileLocked),
					new OptionsCheckBoxItem("When locked, allow favoriting games", delegate(OptionsCheckBoxItem i)
					{
						// Favoriting, hiding, marking broken and marking completed are four
						// distinct flags, each with its own save and load pair.
						settings.AllowFavoritingGamesWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowFavoritingGamesWhileLocked),
					new OptionsCheckBoxItem("When locked, allow hiding games", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowHidingGamesWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowHidingGamesWhileLocked),
					new OptionsCheckBoxItem("When locked, allow marking games as broken", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowMarkingGamesAsBrokenWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowMarkingGamesAsBrokenWhileLocked),
					new OptionsCheckBoxItem("When locked, allow marking games as completed", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowMarkingGamesAsCompletedWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowMarkingGamesAsCompletedWhileLocked),
					new OptionsCheckBoxItem("When locked, allow viewing achievement profiles", delegate(OptionsCheckBoxItem i)
					{
						// Viewing achievement profiles is gated here, separately from the
						// achievements menu flag on the Views page.
						settings.AllowViewAchievementProfileWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowViewAchievementProfileWhileLocked),
					new OptionsCheckBoxItem("When locked, allow playing themes demo", delegate(OptionsCheckBoxItem i)
					{
						settings.AllowThemesDemoWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowThemesDemoWhileLocked),
					new OptionsCheckBoxItem("When locked, allow viewing the RetroArch netplay browser", delegate(OptionsCheckBoxItem i)
					{
						// This permission is independent of the ShowRetroArchNetplayOptions menu
						// flag on the Views page.
						settings.AllowViewRetroArchNetplayBrowserWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowViewRetroArchNetplayBrowserWhileLocked),
					new OptionsCheckBoxItem("When locked, allow searching", delegate(OptionsCheckBoxItem i)
					{
						// Last item of the last page. It is followed only by the closing braces of
						// the list, the page and the array initializer.
						settings.AllowSearchWhileLocked = i.Value;
					}, (OptionsCheckBoxItem i) => i.Value = settings.AllowSearchWhileLocked)
				}
			}
		};
	}
}
