using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
	/// <summary>
	/// Factory for the Big Box options pages. Each call builds a new page holding new items, and
	/// the class keeps no state between calls. Two pages built from the same settings objects share
	/// those objects but none of their items, so changes made through one page show up in the other
	/// only through the settings.
	/// </summary>
	public static class OptionsPages
	{
		public static OptionsPage GetGameDetailsPage(BigBoxSettings @global, BigBoxSettings? specific = null)
		{
			// The @ prefix lets the parameter carry the name of the contextual keyword global.
			// This local is the variable every fallback lambda below captures.
			BigBoxSettings globalSettings = @global;
			OptionsPage detailsMenu = new OptionsPage(Strings.LabelGameDetails);
			// Both the load and the save delegate act on this object. The fallback delegate passed
			// third reads globalSettings instead. Example: specific is passed,
			// specific.ShowDetailsTitle is false and global's is true. The box loads unticked, a
			// tick writes true to specific only, and the fallback still returns true from global.
			// With specific null, all three point at the same object, so every edit on this page
			// changes the global values directly.
			BigBoxSettings settings = specific ?? globalSettings;
			// The lambdas capture the settings and globalSettings variables, not their values at
			// build time. They act on whatever those variables hold when the item runs them. The
			// label speaks of the image view but the property is Instantiate3DModels; when
			// changing what an item controls, search by property, not by label.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.Label3dModelsInImageView, delegate(OptionsCheckBoxItem item)
			{
				settings.Instantiate3DModels = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				// Loads from settings, the same object the save delegate above writes. The
				// fallback that follows always reads globalSettings, even on a page built for one
				// specific view.
				item.IsChecked = settings.Instantiate3DModels;
			}, () => globalSettings.Instantiate3DModels));
			// ShowNotesScroll is its own value, separate from ShowDetailsScroll on the next item.
			// Notes scrolling is therefore switched apart from scrolling of the other details.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelScrollNotes, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowNotesScroll = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowNotesScroll;
			}, () => globalSettings.ShowNotesScroll));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelScrollDetails, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsScroll = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsScroll;
			}, () => globalSettings.ShowDetailsScroll));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowTitle, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsTitle = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsTitle;
			}, () => globalSettings.ShowDetailsTitle));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlatform, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsPlatform = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsPlatform;
			}, () => globalSettings.ShowDetailsPlatform));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowDeveloper, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsDeveloper = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsDeveloper;
			}, () => globalSettings.ShowDetailsDeveloper));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPublisher, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsPublisher = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsPublisher;
			}, () => globalSettings.ShowDetailsPublisher));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowFileName, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsFileName = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsFileName;
			}, () => globalSettings.ShowDetailsFileName));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGameVersion, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsVersion = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsVersion;
			}, () => globalSettings.ShowDetailsVersion));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowReleaseDate, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsReleaseDate = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsReleaseDate;
			}, () => globalSettings.ShowDetailsReleaseDate));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowStarRating, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsStarRating = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsStarRating;
			}, () => globalSettings.ShowDetailsStarRating));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGenres, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsGenre = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsGenre;
			}, () => globalSettings.ShowDetailsGenre));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowSeries, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsSeries = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsSeries;
			}, () => globalSettings.ShowDetailsSeries));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayMode, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsPlayMode = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsPlayMode;
			}, () => globalSettings.ShowDetailsPlayMode));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowRegion, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsRegion = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsRegion;
			}, () => globalSettings.ShowDetailsRegion));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowStatus, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsStatus = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsStatus;
			}, () => globalSettings.ShowDetailsStatus));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowSource, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsSource = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsSource;
			}, () => globalSettings.ShowDetailsSource));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowInstalled, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsInstalled = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsInstalled;
			}, () => globalSettings.ShowDetailsInstalled));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowCustomFields, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsCustomFields = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsCustomFields;
			}, () => globalSettings.ShowDetailsCustomFields));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowLastPlayed, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsLastPlayed = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsLastPlayed;
			}, () => globalSettings.ShowDetailsLastPlayed));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayCount, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsPlayCount = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsPlayCount;
			}, () => globalSettings.ShowDetailsPlayCount));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayTime, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsPlayTime = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsPlayTime;
			}, () => globalSettings.ShowDetailsPlayTime));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowNotes, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsNotes = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsNotes;
			}, () => globalSettings.ShowDetailsNotes));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowFavoriteIcon, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsIconFavorite = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsIconFavorite;
			}, () => globalSettings.ShowDetailsIconFavorite));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowCompletedIcon, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsIconCompleted = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsIconCompleted;
			}, () => globalSettings.ShowDetailsIconCompleted));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPortableIcon, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsIconPortable = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsIconPortable;
			}, () => globalSettings.ShowDetailsIconPortable));
			// ShowDetailsIconStarRating is separate from ShowDetailsStarRating earlier on this
			// page; each keeps its own value.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowRatingIcon, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsIconStarRating = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsIconStarRating;
			}, () => globalSettings.ShowDetailsIconStarRating));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowBrokenIcon, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowDetailsIconBroken = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowDetailsIconBroken;
			}, () => globalSettings.ShowDetailsIconBroken));
			return detailsMenu;
		}

		/// <summary>
		/// Builds the game menu page. The page title and every property here come from the
		/// ShowContextMenu* set, so no item on this page touches the game details values despite
		/// the method name.
		/// </summary>
		public static OptionsPage GetGameDetailsMenuPage(BigBoxSettings @global, BigBoxSettings? specific = null)
		{
			BigBoxSettings globalSettings = @global;
			OptionsPage menu = new OptionsPage(Strings.LabelGameMenu);
			// As on the details page, a null specific makes this menu edit the global settings in
			// place.
			BigBoxSettings settings = specific ?? globalSettings;
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGameMenuTitle, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuTitle = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuTitle;
			}, () => globalSettings.ShowContextMenuTitle));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlay, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuPlay = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuPlay;
			}, () => globalSettings.ShowContextMenuPlay));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowConfigure, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuConfigure = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuConfigure;
			}, () => globalSettings.ShowContextMenuConfigure));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowLaunchWith, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuLaunchWith = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuLaunchWith;
			}, () => globalSettings.ShowContextMenuLaunchWith));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowAdditionalApplications, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuAdditionalApplications = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuAdditionalApplications;
			}, () => globalSettings.ShowContextMenuAdditionalApplications));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowAdditionalDocuments, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuAdditionalDocuments = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuAdditionalDocuments;
			}, () => globalSettings.ShowContextMenuAdditionalDocuments));
			// LabelShowStarRating is shared with the game details page, but here it binds
			// ShowContextMenuStarRatings. Ticking one page's item leaves the other page's value as
			// it was.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowStarRating, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuStarRatings = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuStarRatings;
			}, () => globalSettings.ShowContextMenuStarRatings));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayMusic, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuPlayMusic = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuPlayMusic;
			}, () => globalSettings.ShowContextMenuPlayMusic));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayVideo, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuPlayVideo = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuPlayVideo;
			}, () => globalSettings.ShowContextMenuPlayVideo));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewCommunityHighScores, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuViewCommunityHighScores = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuViewCommunityHighScores;
			}, () => globalSettings.ShowContextMenuViewCommunityHighScores));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewAchievements, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuViewAchievements = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuViewAchievements;
			}, () => globalSettings.ShowContextMenuViewAchievements));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewManual, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuViewManual = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuViewManual;
			}, () => globalSettings.ShowContextMenuViewManual));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowOpenFolder, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuOpenFolder = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuOpenFolder;
			}, () => globalSettings.ShowContextMenuOpenFolder));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowOpenImagesFolder, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuOpenImagesFolder = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuOpenImagesFolder;
			}, () => globalSettings.ShowContextMenuOpenImagesFolder));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowOpenDosBox, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuOpenDosBox = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuOpenDosBox;
			}, () => globalSettings.ShowContextMenuOpenDosBox));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowOpenScummVm, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuOpenScummVm = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuOpenScummVm;
			}, () => globalSettings.ShowContextMenuOpenScummVm));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowOpenEmulator, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuOpenEmulator = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuOpenEmulator;
			}, () => globalSettings.ShowContextMenuOpenEmulator));
			// The label mentions netplay options while the property is
			// ShowContextMenuRetroArchOptions.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowRetroArchNetplayOptions, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuRetroArchOptions = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuRetroArchOptions;
			}, () => globalSettings.ShowContextMenuRetroArchOptions));
			// The three fullscreen items bind ShowContextMenuImages, ShowContextMenuVideo and
			// ShowContextMenuModel. ShowContextMenuVideo and ShowContextMenuPlayVideo above are
			// different values with different labels.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewImagesFullscreen, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuImages = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuImages;
			}, () => globalSettings.ShowContextMenuImages));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewVideoFullscreen, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuVideo = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuVideo;
			}, () => globalSettings.ShowContextMenuVideo));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewModelFullscreen, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuModel = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuModel;
			}, () => globalSettings.ShowContextMenuModel));
			// The label says flip box; the property is ShowContextMenuFlipCard.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowFlipBox, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuFlipCard = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuFlipCard;
			}, () => globalSettings.ShowContextMenuFlipCard));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowFavorite, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuFavorite = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuFavorite;
			}, () => globalSettings.ShowContextMenuFavorite));
			// Each of the paired labels from here down binds one bool for both states, not one per
			// state. These are hide/unhide, broken/working, completed/incomplete and lock/unlock.
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowHideUnhide, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuHide = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuHide;
			}, () => globalSettings.ShowContextMenuHide));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMarkAsBrokenWorking, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuBroken = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuBroken;
			}, () => globalSettings.ShowContextMenuBroken));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMarkAsCompletedIncomplete, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuComplete = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuComplete;
			}, () => globalSettings.ShowContextMenuComplete));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGameLockUnlock, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuLock = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuLock;
			}, () => globalSettings.ShowContextMenuLock));
			menu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowViewRelatedGames, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowContextMenuRelatedGames = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowContextMenuRelatedGames;
			}, () => globalSettings.ShowContextMenuRelatedGames));
			return menu;
		}
		/// <summary>
		/// Builds the filter details page with the same three-part items. Its properties are the
		/// ShowFilterDetails* set. The labels it shares with other pages (scroll, title, last
		/// played, play count, total games, games completed, most played) control values that
		/// belong to this page only.
		/// </summary>
		public static OptionsPage GetFiltersDetailsPage(BigBoxSettings @global, BigBoxSettings? specific = null)
		{
			BigBoxSettings globalSettings = @global;
			OptionsPage detailsMenu = new OptionsPage(Strings.LabelFiltersDetails);
			// Null specific again routes every write to the global settings.
			BigBoxSettings settings = specific ?? globalSettings;
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelScrollDetails, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowFilterDetailsScroll = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowFilterDetailsScroll;
			}, () => globalSettings.ShowFilterDetailsScroll));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowTitle, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowFilterDetailsTitle = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowFilterDetailsTitle;
			}, () => globalSettings.ShowFilterDetailsTitle));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowTotalGames, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowFilterDetailsTotalGames = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowFilterDetailsTotalGames;
			}, () => globalSettings.ShowFilterDetailsTotalGames));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGamesCompleted, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowFilterDetailsGamesCompleted = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowFilterDetailsGamesCompleted;
			}, () => globalSettings.ShowFilterDetailsGamesCompleted));
			// ShowFilterDetailsLastPlayed and ShowFilterDetailsLastPlayedGame on the next item are
			// separate values, each with its own item.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowLastPlayed, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowFilterDetailsLastPlayed = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowFilterDetailsLastPlayed;
			}, () => globalSettings.ShowFilterDetailsLastPlayed));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowLastPlayedGame, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowFilterDetailsLastPlayedGame = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowFilterDetailsLastPlayedGame;
			}, () => globalSettings.ShowFilterDetailsLastPlayedGame));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayCount, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowFilterDetailsPlayCount = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowFilterDetailsPlayCount;
			}, () => globalSettings.ShowFilterDetailsPlayCount));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMostPlayed, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowFilterDetailsMostPlayed = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowFilterDetailsMostPlayed;
			}, () => globalSettings.ShowFilterDetailsMostPlayed));
			return detailsMenu;
		}

		/// <summary>
		/// Builds the platform details page, bound to the ShowPlatformDetails* set. No item here
		/// writes filter or game values even where labels repeat from those pages.
		/// </summary>
		public static OptionsPage GetPlatformDetailsPage(BigBoxSettings @global, BigBoxSettings? specific = null)
		{
			BigBoxSettings globalSettings = @global;
			OptionsPage detailsMenu = new OptionsPage(Strings.LabelPlatformDetails);
			// Null specific routes every write to the global settings, as on the other pages.
			BigBoxSettings settings = specific ?? globalSettings;
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelScrollDetails, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsScroll = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsScroll;
			}, () => globalSettings.ShowPlatformDetailsScroll));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowTitle, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsTitle = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsTitle;
			}, () => globalSettings.ShowPlatformDetailsTitle));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowDefaultEmulator, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsDefaultEmulator = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsDefaultEmulator;
			}, () => globalSettings.ShowPlatformDetailsDefaultEmulator));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowTotalGames, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsTotalGames = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsTotalGames;
			}, () => globalSettings.ShowPlatformDetailsTotalGames));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGamesCompleted, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsGamesCompleted = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsGamesCompleted;
			}, () => globalSettings.ShowPlatformDetailsGamesCompleted));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowLastPlayed, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsLastPlayed = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsLastPlayed;
			}, () => globalSettings.ShowPlatformDetailsLastPlayed));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowPlayCount, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsPlayCount = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsPlayCount;
			}, () => globalSettings.ShowPlatformDetailsPlayCount));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMostPlayed, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsMostPlayed = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsMostPlayed;
			}, () => globalSettings.ShowPlatformDetailsMostPlayed));
			// LabelShowReleaseDate binds ShowPlatformDetailsReleased here, not a property named
			// for the release date as on the game details page.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowReleaseDate, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsReleased = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsReleased;
			}, () => globalSettings.ShowPlatformDetailsReleased));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowDeveloper, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsDeveloper = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsDeveloper;
			}, () => globalSettings.ShowPlatformDetailsDeveloper));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowManufacturer, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsManufacturer = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsManufacturer;
			}, () => globalSettings.ShowPlatformDetailsManufacturer));
			// The property spells CPU in capitals while the label uses Cpu; search by the exact
			// property name.
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowCpu, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsCPU = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsCPU;
			}, () => globalSettings.ShowPlatformDetailsCPU));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMemory, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsMemory = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsMemory;
			}, () => globalSettings.ShowPlatformDetailsMemory));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowGraphics, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsGraphics = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsGraphics;
			}, () => globalSettings.ShowPlatformDetailsGraphics));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowSound, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsSound = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsSound;
			}, () => globalSettings.ShowPlatformDetailsSound));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowDisplay, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsDisplay = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsDisplay;
			}, () => globalSettings.ShowPlatformDetailsDisplay));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMedia, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsMedia = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsMedia;
			}, () => globalSettings.ShowPlatformDetailsMedia));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowMaxControllers, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsMaxControllers = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsMaxControllers;
			}, () => globalSettings.ShowPlatformDetailsMaxControllers));
			detailsMenu.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowNotes, delegate(OptionsCheckBoxItem item)
			{
				settings.ShowPlatformDetailsNotes = item.IsChecked;
			}, delegate(OptionsCheckBoxItem item)
			{
				item.IsChecked = settings.ShowPlatformDetailsNotes;
			}, () => globalSettings.ShowPlatformDetailsNotes));
			return detailsMenu;
		}
	}
}
