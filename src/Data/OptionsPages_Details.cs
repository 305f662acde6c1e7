/*
 * Builds four option pages of tick boxes over BigBoxSettings: game details, the game menu, filter
 * details and platform details. Each method picks the object to edit once: the specific settings
 * when passed, and the global ones otherwise. It then adds one OptionsCheckBoxItem per setting,
 * with callbacks in three fixed slots: save the item's Value, load the item's Value, and read the
 * global value. The game details page writes these callbacks as lambdas. The filter and platform
 * pages pass methods of a handler object built with the same two settings objects, and the game
 * menu page uses both styles. Each call builds a fresh page from local variables only.
 */
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
	public static partial class OptionsPages
	{
		public static OptionsPage GetGameDetailsPage(BigBoxSettings @global, BigBoxSettings? specific = null)
		{
			BigBoxSettings globalSettings = @global;
			// The page title and every item label come from the Strings resource class, so label
			// text is changed there. Label names and the property names bound below do not always
			// match.
			OptionsPage detailsMenu = new OptionsPage(Strings.LabelGameDetails);
			// Both the load and the save delegate act on this object. The fallback delegate passed
			// third reads globalSettings instead. Example: specific is passed,
			// specific.ShowGameTitle is false and global's is true. The box loads unticked, a
			// tick writes true to specific only, and the fallback still returns true from global.
			// With specific null, all three point at the same object, so every edit on this page
			// changes the global values directly.
			BigBoxSettings settings = specific ?? globalSettings;
			// The lambdas capture the settings and globalSettings variables, not their values at
			// build time. They act on whatever those variables hold when the item runs them. The
			// label speaks of the image view and the property is Use3dModelImageView; when
			// changing what an item controls, search by property, not by label.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.Label3dModelsInImageView, delegate(OptionsCheckBoxItem item)
			{
				// Save slot: copies the box's state into settings. It reaches globalSettings only
				// when no specific object was passed. A new item must keep the save, load, global
				// order that every item on this page uses.
				settings.Use3dModelImageView = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				// Load slot: shows the value stored in settings alone. With a specific object, the
				// box reflects that object's value even where it differs from global. Of the three
				// callbacks, only the third-slot lambda reads global.
				item.Value = settings.Use3dModelImageView;
			}, () => globalSettings.Use3dModelImageView));
			// ScrollGameNotes is its own value, separate from ScrollGameDetails on the next item.
			// Notes scrolling is therefore switched apart from scrolling of the other details.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelScrollNotes, delegate(OptionsCheckBoxItem item)
			{
				settings.ScrollGameNotes = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ScrollGameNotes;
			}, () => globalSettings.ScrollGameNotes));
			// The same LabelScrollDetails text appears on the filter and platform pages, where it
			// is wired to handler methods named for filter and platform details. In this file,
			// ScrollGameDetails is assigned only in this item's save lambda.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelScrollDetails, delegate(OptionsCheckBoxItem item)
			{
				settings.ScrollGameDetails = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ScrollGameDetails;
			}, () => globalSettings.ScrollGameDetails));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowTitle, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameTitle = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameTitle;
			}, () => globalSettings.ShowGameTitle));
			// Each lambda item names one property three times: in save, load and fallback. When an
			// item is rebound, all three must change together. Otherwise the box would load one
			// property and save another, and a tick would seem to vanish on the next load.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlatform, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGamePlatform = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGamePlatform;
			}, () => globalSettings.ShowGamePlatform));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowDeveloper, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameDeveloper = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameDeveloper;
			}, () => globalSettings.ShowGameDeveloper));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPublisher, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGamePublisher = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGamePublisher;
			}, () => globalSettings.ShowGamePublisher));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowFileName, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameFileName = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameFileName;
			}, () => globalSettings.ShowGameFileName));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGameVersion, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameVersion = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameVersion;
			}, () => globalSettings.ShowGameVersion));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowReleaseDate, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameReleaseDate = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameReleaseDate;
			}, () => globalSettings.ShowGameReleaseDate));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowStarRating, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameStarRating = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameStarRating;
			}, () => globalSettings.ShowGameStarRating));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGenres, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameGenres = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameGenres;
			}, () => globalSettings.ShowGameGenres));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowSeries, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameSeries = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameSeries;
			}, () => globalSettings.ShowGameSeries));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayMode, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGamePlayMode = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGamePlayMode;
			}, () => globalSettings.ShowGamePlayMode));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowRegion, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameRegion = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameRegion;
			}, () => globalSettings.ShowGameRegion));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowStatus, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameStatus = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameStatus;
			}, () => globalSettings.ShowGameStatus));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowSource, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameSource = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameSource;
			}, () => globalSettings.ShowGameSource));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowInstalled, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameInstalled = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameInstalled;
			}, () => globalSettings.ShowGameInstalled));
			// LabelShowCustomFields binds ShowDetailsCustomFields, with a Details prefix instead
			// of the Game prefix most items here use. LabelShowPlayTime further down has the same
			// prefix, with ShowDetailsPlayTime.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowCustomFields, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsCustomFields = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowDetailsCustomFields;
			}, () => globalSettings.ShowDetailsCustomFields));
			// LabelShowLastPlayed and LabelShowPlayCount reappear on the filter and platform
			// pages, but there they go through handler methods. In this file, ShowGameLastPlayed
			// and ShowGamePlayCount are assigned only by the lambdas on this page.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowLastPlayed, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameLastPlayed = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameLastPlayed;
			}, () => globalSettings.ShowGameLastPlayed));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayCount, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGamePlayCount = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGamePlayCount;
			}, () => globalSettings.ShowGamePlayCount));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayTime, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsPlayTime = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowDetailsPlayTime;
			}, () => globalSettings.ShowDetailsPlayTime));
			// ShowGameNotes is a separate property from ScrollGameNotes near the top. This item's
			// save lambda never writes the scroll value, and the scroll item's save lambda never
			// writes this one.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowNotes, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameNotes = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameNotes;
			}, () => globalSettings.ShowGameNotes));
			// The icon labels from here on (favorite, completed, portable, rating, broken) bind
			// properties without Icon in their names, such as ShowGameFavorite for
			// LabelShowFavoriteIcon.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowFavoriteIcon, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameFavorite = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameFavorite;
			}, () => globalSettings.ShowGameFavorite));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowCompletedIcon, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameCompleted = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameCompleted;
			}, () => globalSettings.ShowGameCompleted));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPortableIcon, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGamePortable = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGamePortable;
			}, () => globalSettings.ShowGamePortable));
			// ShowGameRating (the icon) is separate from ShowGameStarRating earlier on this
			// page; each keeps its own value.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowRatingIcon, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameRating = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameRating;
			}, () => globalSettings.ShowGameRating));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowBrokenIcon, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameBroken = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameBroken;
			}, () => globalSettings.ShowGameBroken));
			// The returned page holds the lambdas and, through them, the captured settings and
			// globalSettings variables. Edits made through it later still reach the objects
			// resolved at the top of this call.
			return detailsMenu;
		}

		/// <summary>
		/// Builds the game menu page. The page title and every property here come from the
		/// ShowGameMenu* set, so no item on this page touches the game details values despite
		/// the method name.
		/// </summary>
		public static OptionsPage GetGameDetailsMenuPage(BigBoxSettings @global, BigBoxSettings? specific = null)
		{
			// For the lambda items, the fallback reads @global through this local, while save and
			// load act on settings, exactly as on the game details page.
			BigBoxSettings globalSettings = @global;
			OptionsPage menu = new OptionsPage(Strings.LabelGameMenu);
			BigBoxSettings settings = specific ?? globalSettings;
			// h is created before any item but used only from the video fullscreen item onward. It
			// receives the same settings and globalSettings the lambdas capture, so both styles of
			// item on this page start from the one resolved pair.
			var h = new GameDetailsMenuOptionHandlers { m_Settings = settings, global = globalSettings };
			// The first item binds ShowGameMenuTitle, a property separate from ShowGameTitle on
			// the game details page. Ticking either leaves the other as stored.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGameMenuTitle, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuTitle = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuTitle;
			}, () => globalSettings.ShowGameMenuTitle));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlay, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuPlay = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuPlay;
			}, () => globalSettings.ShowGameMenuPlay));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowConfigure, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuConfigure = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuConfigure;
			}, () => globalSettings.ShowGameMenuConfigure));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowLaunchWith, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuLaunchWith = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuLaunchWith;
			}, () => globalSettings.ShowGameMenuLaunchWith));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowAdditionalApplications, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuAdditionalApplications = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuAdditionalApplications;
			}, () => globalSettings.ShowGameMenuAdditionalApplications));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowAdditionalDocuments, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuAdditionalDocuments = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuAdditionalDocuments;
			}, () => globalSettings.ShowGameMenuAdditionalDocuments));
			// LabelShowStarRating is shared with the game details page, but here it binds
			// ShowGameMenuStarRating. Ticking one page's item leaves the other page's value as
			// it was.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowStarRating, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuStarRating = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuStarRating;
			}, () => globalSettings.ShowGameMenuStarRating));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayMusic, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuPlayMusic = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuPlayMusic;
			}, () => globalSettings.ShowGameMenuPlayMusic));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayVideo, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuPlayVideo = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuPlayVideo;
			}, () => globalSettings.ShowGameMenuPlayVideo));
			// The label speaks of community high scores while the property is
			// ShowGameMenuMameHighScores. Search by the property name when tracing what this item
			// controls.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewCommunityHighScores, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuMameHighScores = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuMameHighScores;
			}, () => globalSettings.ShowGameMenuMameHighScores));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewAchievements, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuAchievements = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuAchievements;
			}, () => globalSettings.ShowGameMenuAchievements));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewManual, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuViewManual = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuViewManual;
			}, () => globalSettings.ShowGameMenuViewManual));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowOpenFolder, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuOpenFolder = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuOpenFolder;
			}, () => globalSettings.ShowGameMenuOpenFolder));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowOpenImagesFolder, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuOpenImagesFolder = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuOpenImagesFolder;
			}, () => globalSettings.ShowGameMenuOpenImagesFolder));
			// The DOSBox, ScummVM and emulator items each bind their own ShowGameMenuOpen
			// property. No lambda among them reads or writes another's value.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowOpenDosBox, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuOpenDosBox = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuOpenDosBox;
			}, () => globalSettings.ShowGameMenuOpenDosBox));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowOpenScummVm, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuOpenScummVm = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuOpenScummVm;
			}, () => globalSettings.ShowGameMenuOpenScummVm));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowOpenEmulator, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuOpenEmulator = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuOpenEmulator;
			}, () => globalSettings.ShowGameMenuOpenEmulator));
			// This item binds ShowContextMenuRetroArchOptions, whose name starts with
			// ShowContextMenu rather than ShowGameMenu. A search over ShowGameMenu names does not
			// find it, and its label speaks of netplay options.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowRetroArchNetplayOptions, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuRetroArchOptions = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowContextMenuRetroArchOptions;
			}, () => globalSettings.ShowContextMenuRetroArchOptions));
			// The three fullscreen items bind ShowGameMenuViewImagesFullscreen,
			// ShowGameMenuViewVideoFullscreen and ShowGameMenuViewModelFullscreen (the last two
			// through GameDetailsMenuOptionHandlers). ShowGameMenuViewVideoFullscreen and ShowGameMenuPlayVideo above are
			// different values with different labels.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewImagesFullscreen, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowGameMenuViewImagesFullscreen = item.Value;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.Value = settings.ShowGameMenuViewImagesFullscreen;
			}, () => globalSettings.ShowGameMenuViewImagesFullscreen));
			// From here on, the items pass instance methods of h in the same save, load and global
			// slots the lambdas fill above. Each method group becomes a delegate bound to this h.
			// The page therefore keeps h, and with it the settings pair, alive as long as the
			// items are kept.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewVideoFullscreen, h.SaveShowGameMenuViewVideoFullscreen, h.LoadShowGameMenuViewVideoFullscreen, h.GetGlobalShowGameMenuViewVideoFullscreen));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewModelFullscreen, h.SaveShowGameMenuViewModelFullscreen, h.LoadShowGameMenuViewModelFullscreen, h.GetGlobalShowGameMenuViewModelFullscreen));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowFlipBox, h.SaveShowGameMenuFlipBox, h.LoadShowGameMenuFlipBox, h.GetGlobalShowGameMenuFlipBox));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowFavorite, h.SaveShowGameMenuFavorite, h.LoadShowGameMenuFavorite, h.GetGlobalShowGameMenuFavorite));
			// LabelShowHideUnhide is wired to h's ShowGameMenuHidden methods. The label and the
			// method names do not match word for word.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowHideUnhide, h.SaveShowGameMenuHidden, h.LoadShowGameMenuHidden, h.GetGlobalShowGameMenuHidden));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMarkAsBrokenWorking, h.SaveShowGameMenuBroken, h.LoadShowGameMenuBroken, h.GetGlobalShowGameMenuBroken));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMarkAsCompletedIncomplete, h.SaveShowGameMenuCompleted, h.LoadShowGameMenuCompleted, h.GetGlobalShowGameMenuCompleted));
			// The lock item's methods are named ShowGameLockUnlock, without the Menu part the
			// neighbouring methods carry. Search for that exact name when changing this item.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGameLockUnlock, h.SaveShowGameLockUnlock, h.LoadShowGameLockUnlock, h.GetGlobalShowGameLockUnlock));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewRelatedGames, h.SaveShowGameMenuViewRelatedGames, h.LoadShowGameMenuViewRelatedGames, h.GetGlobalShowGameMenuViewRelatedGames));
			// Each call builds a new page and a new h. Two pages built over the same settings
			// object share that object, so a lambda edit on one shows on the other the next time
			// its item loads.
			return menu;
		}
		/// <summary>
		/// Builds the filter details page with the same three-part items, from FiltersDetailsOptionHandlers. Its properties
		/// are the ShowFilters* set. The labels it shares with other pages (scroll, title, last
		/// played, play count, total games, games completed, most played) control values that
		/// belong to this page only.
		/// </summary>
		public static OptionsPage GetFiltersDetailsPage(BigBoxSettings @global, BigBoxSettings? specific = null)
		{
			// Unlike the two game pages, every item here goes through h. No lambda captures
			// settings or globalSettings; they only feed the handler's initializer.
			BigBoxSettings globalSettings = @global;
			OptionsPage detailsMenu = new OptionsPage(Strings.LabelFiltersDetails);
			BigBoxSettings settings = specific ?? globalSettings;
			var h = new FiltersDetailsOptionHandlers { m_Settings = settings, global = globalSettings };
			// The scroll item uses methods named ScrollFilterDetails, with a singular Filter,
			// while the rest of the page uses ShowFilters, plural. Search for both forms when
			// tracing this page.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelScrollDetails, h.SaveScrollFilterDetails, h.LoadScrollFilterDetails, h.GetGlobalScrollFilterDetails));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowTitle, h.SaveShowFiltersTitle, h.LoadShowFiltersTitle, h.GetGlobalShowFiltersTitle));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowTotalGames, h.SaveShowFiltersTotalGames, h.LoadShowFiltersTotalGames, h.GetGlobalShowFiltersTotalGames));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGamesCompleted, h.SaveShowFiltersGamesCompleted, h.LoadShowFiltersGamesCompleted, h.GetGlobalShowFiltersGamesCompleted));
			// ShowFiltersLastPlayed and ShowFiltersLastPlayedGame on the next item are
			// separate values, each with its own item.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowLastPlayed, h.SaveShowFiltersLastPlayed, h.LoadShowFiltersLastPlayed, h.GetGlobalShowFiltersLastPlayed));
			// Of the pages in this file, only this one has a last played game item. The platform
			// page has last played but not this one.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowLastPlayedGame, h.SaveShowFiltersLastPlayedGame, h.LoadShowFiltersLastPlayedGame, h.GetGlobalShowFiltersLastPlayedGame));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayCount, h.SaveShowFiltersPlayCount, h.LoadShowFiltersPlayCount, h.GetGlobalShowFiltersPlayCount));
			// Most played closes this page. The platform page repeats the label with its own
			// ShowPlatformMostPlayed methods.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMostPlayed, h.SaveShowFiltersMostPlayed, h.LoadShowFiltersMostPlayed, h.GetGlobalShowFiltersMostPlayed));
			return detailsMenu;
		}

		/// <summary>
		/// Builds the platform details page, bound to the ShowPlatform* set through PlatformDetailsOptionHandlers. No item here
		/// writes filter or game values even where labels repeat from those pages.
		/// </summary>
		public static OptionsPage GetPlatformDetailsPage(BigBoxSettings @global, BigBoxSettings? specific = null)
		{
			// As on the filter page, every item goes through h, with the scroll and title items
			// first and notes last.
			BigBoxSettings globalSettings = @global;
			OptionsPage detailsMenu = new OptionsPage(Strings.LabelPlatformDetails);
			BigBoxSettings settings = specific ?? globalSettings;
			// The settings field on PlatformDetailsOptionHandlers is named _Settings, unlike
			// m_Settings on the other two handler types. Copying an initializer between pages
			// needs that name changed, while global keeps the same name on all three.
			var h = new PlatformDetailsOptionHandlers { _Settings = settings, global = globalSettings };
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelScrollDetails, h.SaveScrollPlatformDetails, h.LoadScrollPlatformDetails, h.GetGlobalScrollPlatformDetails));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowTitle, h.SaveShowPlatformTitle, h.LoadShowPlatformTitle, h.GetGlobalShowPlatformTitle));
			// Of the pages in this file, only this one has a default emulator item.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowDefaultEmulator, h.SaveShowPlatformDefaultEmulator, h.LoadShowPlatformDefaultEmulator, h.GetGlobalShowPlatformDefaultEmulator));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowTotalGames, h.SaveShowPlatformTotalGames, h.LoadShowPlatformTotalGames, h.GetGlobalShowPlatformTotalGames));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGamesCompleted, h.SaveShowPlatformGamesCompleted, h.LoadShowPlatformGamesCompleted, h.GetGlobalShowPlatformGamesCompleted));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowLastPlayed, h.SaveShowPlatformLastPlayed, h.LoadShowPlatformLastPlayed, h.GetGlobalShowPlatformLastPlayed));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayCount, h.SaveShowPlatformPlayCount, h.LoadShowPlatformPlayCount, h.GetGlobalShowPlatformPlayCount));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMostPlayed, h.SaveShowPlatformMostPlayed, h.LoadShowPlatformMostPlayed, h.GetGlobalShowPlatformMostPlayed));
			// From release date on, the items list platform facts: developer, manufacturer,
			// hardware and media. LabelShowDeveloper is shared with the game details page but is
			// wired here to h's ShowPlatformDeveloper methods.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowReleaseDate, h.SaveShowPlatformReleaseDate, h.LoadShowPlatformReleaseDate, h.GetGlobalShowPlatformReleaseDate));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowDeveloper, h.SaveShowPlatformDeveloper, h.LoadShowPlatformDeveloper, h.GetGlobalShowPlatformDeveloper));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowManufacturer, h.SaveShowPlatformManufacturer, h.LoadShowPlatformManufacturer, h.GetGlobalShowPlatformManufacturer));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowCpu, h.SaveShowPlatformCpu, h.LoadShowPlatformCpu, h.GetGlobalShowPlatformCpu));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMemory, h.SaveShowPlatformMemory, h.LoadShowPlatformMemory, h.GetGlobalShowPlatformMemory));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGraphics, h.SaveShowPlatformGraphics, h.LoadShowPlatformGraphics, h.GetGlobalShowPlatformGraphics));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowSound, h.SaveShowPlatformSound, h.LoadShowPlatformSound, h.GetGlobalShowPlatformSound));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowDisplay, h.SaveShowPlatformDisplay, h.LoadShowPlatformDisplay, h.GetGlobalShowPlatformDisplay));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMedia, h.SaveShowPlatformMedia, h.LoadShowPlatformMedia, h.GetGlobalShowPlatformMedia));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMaxControllers, h.SaveShowPlatformMaxControllers, h.LoadShowPlatformMaxControllers, h.GetGlobalShowPlatformMaxControllers));
			// LabelShowNotes is shared with the game details page. Here it is wired to h's
			// ShowPlatformNotes methods rather than to ShowGameNotes.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowNotes, h.SaveShowPlatformNotes, h.LoadShowPlatformNotes, h.GetGlobalShowPlatformNotes));
			return detailsMenu;
		}
	}
}
