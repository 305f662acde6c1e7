using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public static partial class OptionsPages
    {
        private sealed partial class GeneralOptionHandlers
        {
            public BigBoxSettings settings;

            public BigBoxSettings m_Global;

            // Stores the chosen primary monitor and moves the screens, like SaveMarqueeMonitorIndex.
            internal void SavePrimaryMonitorIndex(OptionsListItem item)
            {
                settings.PrimaryMonitorIndex = int.Parse(item.Value);

                App.MainView?.UpdateScreenPositions();
            }

            /// <summary>
            /// Each setting has up to three handlers. A setter copies the item into settings. A
            /// loader copies settings into the item. A parameterless method reports the default
            /// from m_Global. In this file m_Global is only read. Numbers travel as
            /// strings. ToString and int.Parse both use the current culture, so 0 shows as "0" and
            /// parses back to 0.
            /// </summary>
            internal void LoadPrimaryMonitorIndex(OptionsListItem item)
            {
                item.Value = settings.PrimaryMonitorIndex.ToString();
            }

            internal string GetGlobalPrimaryMonitorIndex()
            {
                return m_Global.PrimaryMonitorIndex.ToString();
            }

            internal void SaveMarqueeMonitorIndex(OptionsListItem item)
            {
                // int.Parse throws before the assignment, so a bad entry leaves
                // MarqueeMonitorIndex and the screen layout unchanged. Example: "1" becomes 1, and
                // " 2 " becomes 2 because surrounding whitespace is allowed. "1.0", an empty
                // string or text throw FormatException, and null throws ArgumentNullException. No
                // check against the number of attached monitors is made here.
                settings.MarqueeMonitorIndex = int.Parse(item.Value);

                // Runs only after the new index is stored. When MainView is null the setting still
                // changes, but no screen positions are refreshed.
                App.MainView?.UpdateScreenPositions();
            }

            internal void LoadMarqueeMonitorIndex(OptionsListItem item)
            {
                item.Value = settings.MarqueeMonitorIndex.ToString();
            }

            internal string GetGlobalMarqueeMonitorIndex()
            {
                return m_Global.MarqueeMonitorIndex.ToString();
            }

            internal void SaveMirrorDisplays(OptionsCheckBoxItem item)
            {
                settings.MirrorDisplays = item.Value;

                // The mirror setting is stored before UpdateMirrorDisplays is called. With no
                // MainView, only the setting changes.
                App.MainView?.UpdateMirrorDisplays();
            }

            internal void LoadMirrorDisplays(OptionsCheckBoxItem item)
            {
                item.Value = settings.MirrorDisplays;
            }

            internal void SaveShowStartupSplashScreen(OptionsCheckBoxItem item)
            {
                settings.ShowStartupSplashScreen = item.Value;
            }

            internal void LoadShowStartupSplashScreen(OptionsCheckBoxItem item)
            {
                item.Value = settings.ShowStartupSplashScreen;
            }

            internal void SaveHideTaskbar(OptionsCheckBoxItem item)
            {
                settings.HideTaskbar = item.Value;
            }

            internal void LoadHideTaskbar(OptionsCheckBoxItem item)
            {
                item.Value = settings.HideTaskbar;
            }

            internal void SaveRememberLastGame(OptionsCheckBoxItem item)
            {
                settings.RememberLastGame = item.Value;

                // Only turning the option off calls CalculateTemplate. Turning it on just stores
                // true.
                if (!item.Value)
                {
                    CalculateTemplate();
                }
            }

            internal void LoadRememberLastGame(OptionsCheckBoxItem item)
            {
                item.Value = settings.RememberLastGame;
            }

            internal void SaveRememberLastPlatform(OptionsCheckBoxItem item)
            {
                settings.RememberLastPlatform = item.Value;

                // Only turning the option off calls LoginTemplate. Turning it on just stores true.
                if (!item.Value)
                {
                    LoginTemplate();
                }
            }

            internal void LoadRememberLastPlatform(OptionsCheckBoxItem item)
            {
                item.Value = settings.RememberLastPlatform;
            }

            internal void SaveSkipGameDetailsScreen(OptionsCheckBoxItem item)
            {
                settings.SkipGameDetailsScreen = item.Value;
            }

            internal void LoadSkipGameDetailsScreen(OptionsCheckBoxItem item)
            {
                item.Value = settings.SkipGameDetailsScreen;
            }

            internal bool GetGlobalSkipGameDetailsScreen()
            {
                return m_Global.SkipGameDetailsScreen;
            }

            internal void SaveShowHiddenGames(OptionsCheckBoxItem item)
            {
                settings.ShowHiddenGames = item.Value;
            }

            internal void LoadShowHiddenGames(OptionsCheckBoxItem item)
            {
                item.Value = settings.ShowHiddenGames;
            }

            internal bool GetGlobalShowHiddenGames()
            {
                return m_Global.ShowHiddenGames;
            }

            internal void SaveShowBrokenGames(OptionsCheckBoxItem item)
            {
                settings.ShowBrokenGames = item.Value;
            }

            internal void LoadShowBrokenGames(OptionsCheckBoxItem item)
            {
                item.Value = settings.ShowBrokenGames;
            }

            internal bool GetGlobalShowBrokenGames()
            {
                return m_Global.ShowBrokenGames;
            }

            internal void SaveHideGamesMissingVideos(OptionsCheckBoxItem item)
            {
                settings.HideGamesMissingVideos = item.Value;

                // Only enabling this hide filter calls SortTemplate(false). Disabling it stores
                // false with no further call. The other HideGamesMissing handlers below follow the
                // same rule.
                if (item.Value)
                {
                    SortTemplate(false);
                }
            }

            internal void LoadHideGamesMissingVideos(OptionsCheckBoxItem item)
            {
                item.Value = settings.HideGamesMissingVideos;
            }

            internal bool GetGlobalHideGamesMissingVideos()
            {
                return m_Global.HideGamesMissingVideos;
            }

            internal void SaveHideGamesMissingBoxFrontImage(OptionsCheckBoxItem item)
            {
                settings.HideGamesMissingBoxFrontImage = item.Value;

                if (item.Value)
                {
                    SortTemplate(false);
                }
            }

            internal void LoadHideGamesMissingBoxFrontImage(OptionsCheckBoxItem item)
            {
                item.Value = settings.HideGamesMissingBoxFrontImage;
            }

            internal bool GetGlobalHideGamesMissingBoxFrontImage()
            {
                return m_Global.HideGamesMissingBoxFrontImage;
            }

            internal void SaveHideGamesMissingScreenshotImage(OptionsCheckBoxItem item)
            {
                settings.HideGamesMissingScreenshotImage = item.Value;

                if (item.Value)
                {
                    SortTemplate(false);
                }
            }

            internal void LoadHideGamesMissingScreenshotImage(OptionsCheckBoxItem item)
            {
                item.Value = settings.HideGamesMissingScreenshotImage;
            }

            internal bool GetGlobalHideGamesMissingScreenshotImage()
            {
                return m_Global.HideGamesMissingScreenshotImage;
            }

            internal void SaveHideGamesMissingClearLogoImage(OptionsCheckBoxItem item)
            {
                settings.HideGamesMissingClearLogoImage = item.Value;

                if (item.Value)
                {
                    SortTemplate(false);
                }
            }

            internal void LoadHideGamesMissingClearLogoImage(OptionsCheckBoxItem item)
            {
                item.Value = settings.HideGamesMissingClearLogoImage;
            }

            internal bool GetGlobalHideGamesMissingClearLogoImage()
            {
                return m_Global.HideGamesMissingClearLogoImage;
            }

            internal void SaveHideGamesMissingBackgroundImage(OptionsCheckBoxItem item)
            {
                settings.HideGamesMissingBackgroundImage = item.Value;

                if (item.Value)
                {
                    SortTemplate(false);
                }
            }

            internal void LoadHideGamesMissingBackgroundImage(OptionsCheckBoxItem item)
            {
                item.Value = settings.HideGamesMissingBackgroundImage;
            }

            internal bool GetGlobalHideGamesMissingBackgroundImage()
            {
                return m_Global.HideGamesMissingBackgroundImage;
            }

            internal void SaveFrameRate(OptionsListItem item)
            {
                // "60" becomes 60. "60.5", an empty string or text throw FormatException and leave
                // the stored rate unchanged. A value beyond the int range throws
                // OverflowException. No range is enforced here.
                settings.FrameRate = int.Parse(item.Value);
            }

            internal void LoadFrameRate(OptionsListItem item)
            {
                item.Value = settings.FrameRate.ToString();
            }

            internal string GetGlobalFrameRate()
            {
                return m_Global.FrameRate.ToString();
            }

            internal void SaveUseBuiltInPdfReaderForManuals(OptionsCheckBoxItem item)
            {
                settings.UseBuiltInPdfReaderForManuals = item.Value;
            }

            internal void LoadUseBuiltInPdfReaderForManuals(OptionsCheckBoxItem item)
            {
                item.Value = settings.UseBuiltInPdfReaderForManuals;
            }

            internal void SaveUseBuiltInPdfReaderForAdditionalAppPdfs(OptionsCheckBoxItem item)
            {
                settings.UseBuiltInPdfReaderForAdditionalAppPdfs = item.Value;
            }

            internal void LoadUseBuiltInPdfReaderForAdditionalAppPdfs(OptionsCheckBoxItem item)
            {
                item.Value = settings.UseBuiltInPdfReaderForAdditionalAppPdfs;
            }

            internal void SaveAllowSleep(OptionsCheckBoxItem item)
            {
                settings.AllowSleep = item.Value;

                // The device release thread is reinitialised after AllowSleep is stored, on every
                // change in either direction. If MainViewModel or Sound is null, only the setting
                // changes.
                App.MainViewModel?.Sound?.InitializeDeviceReleaseThread();
            }

            internal void LoadAllowSleep(OptionsCheckBoxItem item)
            {
                item.Value = settings.AllowSleep;
            }

            internal void SaveRequireHoldToBackToSystem(OptionsCheckBoxItem item)
            {
                settings.RequireHoldToBackToSystem = item.Value;
            }

            internal void LoadRequireHoldToBackToSystem(OptionsCheckBoxItem item)
            {
                item.Value = settings.RequireHoldToBackToSystem;
            }
        }

        /// <summary>
        /// Both fields are public and must be assigned before any handler runs. If a field is
        /// unset, every handler that reads it throws NullReferenceException. _ProcessOrder receives
        /// and supplies the edited values, and specificationOrder is only read, for defaults.
        /// </summary>
        private sealed class SoundOptionHandlers
        {
            public BigBoxSettings _ProcessOrder;

            public BigBoxSettings specificationOrder;

            internal void RestartAttr(OptionsListItem item)
            {
                // The new pack name is stored before InitializeSounds runs. If MainViewModel or
                // Sound is null, reinitialisation is skipped, but VisitTemplate still runs. The
                // select-sound toggle and the select volume make the same VisitTemplate call.
                _ProcessOrder.SoundPack = item.Value;

                App.MainViewModel?.Sound?.InitializeSounds(null);

                VisitTemplate();
            }

            internal void SetupAttr(OptionsListItem item)
            {
                item.Value = _ProcessOrder.SoundPack;
            }

            internal string DisableAttr()
            {
                return specificationOrder.SoundPack;
            }

            internal void ExcludeAttr(OptionsCheckBoxItem item)
            {
                _ProcessOrder.PlayStartupSound = item.Value;

                // Only turning the startup sound on calls DeleteTemplate. Turning it off just
                // stores false. A startup-volume change also calls DeleteTemplate.
                if (item.Value)
                {
                    DeleteTemplate();
                }
            }

            internal void QueryAttr(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.PlayStartupSound;
            }

            internal bool ListAttr()
            {
                return specificationOrder.PlayStartupSound;
            }

            internal void AddAttr(OptionsCheckBoxItem item)
            {
                _ProcessOrder.PlaySelectSound = item.Value;

                // Only enabling the select sound calls VisitTemplate. Disabling it just stores
                // false.
                if (item.Value)
                {
                    VisitTemplate();
                }
            }

            internal void CancelAttr(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.PlaySelectSound;
            }

            internal bool ConnectAttr()
            {
                return specificationOrder.PlaySelectSound;
            }

            internal void RegisterAttr(OptionsCheckBoxItem item)
            {
                _ProcessOrder.PlayBackSound = item.Value;

                // Only enabling the back sound calls StopTemplate. The back-sound volume handler
                // makes the same call.
                if (item.Value)
                {
                    StopTemplate();
                }
            }

            internal void IncludeAttr(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.PlayBackSound;
            }

            internal bool VerifyAttr()
            {
                return specificationOrder.PlayBackSound;
            }

            internal void NewAttr(OptionsCheckBoxItem item)
            {
                _ProcessOrder.PlayNavigationSound = item.Value;

                // Only enabling the navigation sound calls ResolveTemplate(false). Disabling it
                // stores false with no call.
                if (item.Value)
                {
                    ResolveTemplate(false);
                }
            }

            internal void LogoutAttr(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.PlayNavigationSound;
            }

            internal bool GetAttr()
            {
                return specificationOrder.PlayNavigationSound;
            }

            internal void SetAttr(OptionsCheckBoxItem item)
            {
                _ProcessOrder.PlayMoveWhileInputHeld = item.Value;
            }

            internal void RevertAttr(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.PlayMoveWhileInputHeld;
            }

            internal bool CheckModel()
            {
                return specificationOrder.PlayMoveWhileInputHeld;
            }

            internal void CollectModel(OptionsCheckBoxItem item)
            {
                _ProcessOrder.RepeatGameMusic = item.Value;
            }

            internal void FindModel(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.RepeatGameMusic;
            }

            internal bool EnableModel()
            {
                return specificationOrder.RepeatGameMusic;
            }

            internal void WriteModel(OptionsCheckBoxItem item)
            {
                _ProcessOrder.AutoPlayMusicGamesList = item.Value;
            }

            internal void PatchModel(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.AutoPlayMusicGamesList;
            }

            internal bool InterruptModel()
            {
                return specificationOrder.AutoPlayMusicGamesList;
            }

            internal void TestModel(OptionsCheckBoxItem item)
            {
                _ProcessOrder.AutoPlayMusicGameDetails = item.Value;
            }

            internal void DefineModel(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.AutoPlayMusicGameDetails;
            }

            internal bool PostModel()
            {
                return specificationOrder.AutoPlayMusicGameDetails;
            }

            internal void CustomizeModel(OptionsCheckBoxItem item)
            {
                _ProcessOrder.AutoPlayMusicRecentFavorites = item.Value;
            }

            internal void ForgotModel(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.AutoPlayMusicRecentFavorites;
            }

            internal bool CreateModel()
            {
                return specificationOrder.AutoPlayMusicRecentFavorites;
            }

            internal void OrderModel(OptionsCheckBoxItem item)
            {
                _ProcessOrder.EnableBackgroundMusic = item.Value;
            }

            internal void StartModel(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.EnableBackgroundMusic;
            }

            internal bool FlushModel()
            {
                return specificationOrder.EnableBackgroundMusic;
            }

            internal void ValidateModel(OptionsCheckBoxItem item)
            {
                _ProcessOrder.ShuffleBackgroundMusic = item.Value;
            }

            internal void PublishModel(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.ShuffleBackgroundMusic;
            }

            internal bool ReflectModel()
            {
                return specificationOrder.ShuffleBackgroundMusic;
            }

            internal void ReadModel(OptionsCheckBoxItem item)
            {
                _ProcessOrder.UsePlatformPlaylistCategorySpecificBackgroundMusic = item.Value;
            }

            internal void CallModel(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.UsePlatformPlaylistCategorySpecificBackgroundMusic;
            }

            internal bool UpdateModel()
            {
                return specificationOrder.UsePlatformPlaylistCategorySpecificBackgroundMusic;
            }

            internal void PushModel(OptionsCheckBoxItem item)
            {
                _ProcessOrder.ShuffleSoundtrackMusic = item.Value;
            }

            internal void InstantiateModel(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.ShuffleSoundtrackMusic;
            }

            internal bool ChangeModel()
            {
                return specificationOrder.ShuffleSoundtrackMusic;
            }

            internal void InsertModel(OptionsCheckBoxItem item)
            {
                _ProcessOrder.PrioritizeMusicOverVideoAudio = item.Value;
            }

            internal void PopModel(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.PrioritizeMusicOverVideoAudio;
            }

            internal bool MapModel()
            {
                return specificationOrder.PrioritizeMusicOverVideoAudio;
            }

            internal void CountModel(OptionsCheckBoxItem item)
            {
                _ProcessOrder.EnableMusicOnScreenDisplay = item.Value;
            }

            internal void InitModel(OptionsCheckBoxItem item)
            {
                item.Value = _ProcessOrder.EnableMusicOnScreenDisplay;
            }

            internal bool DestroyModel()
            {
                return specificationOrder.EnableMusicOnScreenDisplay;
            }

            internal void PrepareModel(OptionsListItem item)
            {
                // "75" becomes 75. No clamp is applied, so "150" or "-10" is stored as given.
                // UpdateVolume is skipped when MainViewModel or Sound is null, and VisitTemplate
                // runs in every case. A parse failure throws before any of these steps.
                _ProcessOrder.VolumeMaster = int.Parse(item.Value);

                App.MainViewModel?.Sound?.UpdateVolume();

                VisitTemplate();
            }

            internal void CompareModel(OptionsListItem item)
            {
                item.Value = _ProcessOrder.VolumeMaster.ToString();
            }

            internal string AwakeModel()
            {
                return specificationOrder.VolumeMaster.ToString();
            }

            /// <summary>
            /// Only the number is stored. No volume update or template call follows, unlike the
            /// master and sound-effect volumes.
            /// </summary>
            internal void RateModel(OptionsListItem item)
            {
                _ProcessOrder.VolumeVideo = int.Parse(item.Value);
            }

            internal void ResetModel(OptionsListItem item)
            {
                item.Value = _ProcessOrder.VolumeVideo.ToString();
            }

            internal string PrintModel()
            {
                return specificationOrder.VolumeVideo.ToString();
            }

            internal void ConcatModel(OptionsListItem item)
            {
                // Only the number is stored. Nothing is refreshed here.
                _ProcessOrder.VolumeMusic = int.Parse(item.Value);
            }

            internal void InvokeModel(OptionsListItem item)
            {
                item.Value = _ProcessOrder.VolumeMusic.ToString();
            }

            internal string AssetModel()
            {
                return specificationOrder.VolumeMusic.ToString();
            }

            internal void FillModel(OptionsListItem item)
            {
                // The volume is stored first, then DeleteTemplate runs, the same call the
                // startup-sound toggle makes.
                _ProcessOrder.VolumeStartupSound = int.Parse(item.Value);

                DeleteTemplate();
            }

            internal void CloneModel(OptionsListItem item)
            {
                item.Value = _ProcessOrder.VolumeStartupSound.ToString();
            }

            internal string ComputeModel()
            {
                return specificationOrder.VolumeStartupSound.ToString();
            }

            internal void ManageModel(OptionsListItem item)
            {
                // ResolveTemplate gets false here. The two attract-mode volumes below pass true.
                _ProcessOrder.VolumeNavigationSound = int.Parse(item.Value);

                ResolveTemplate(false);
            }

            internal void VisitModel(OptionsListItem item)
            {
                item.Value = _ProcessOrder.VolumeNavigationSound.ToString();
            }

            internal string DeleteModel()
            {
                return specificationOrder.VolumeNavigationSound.ToString();
            }

            internal void StopModel(OptionsListItem item)
            {
                _ProcessOrder.VolumeSelectSound = int.Parse(item.Value);

                VisitTemplate();
            }

            internal void ResolveModel(OptionsListItem item)
            {
                item.Value = _ProcessOrder.VolumeSelectSound.ToString();
            }

            internal string CalcModel()
            {
                return specificationOrder.VolumeSelectSound.ToString();
            }

            internal void SearchModel(OptionsListItem item)
            {
                _ProcessOrder.VolumeBackSound = int.Parse(item.Value);

                StopTemplate();
            }

            internal void MoveModel(OptionsListItem item)
            {
                item.Value = _ProcessOrder.VolumeBackSound.ToString();
            }

            internal string CalculateModel()
            {
                return specificationOrder.VolumeBackSound.ToString();
            }

            internal void LoginModel(OptionsListItem item)
            {
                // Attract-mode volumes call ResolveTemplate(true), unlike the plain navigation
                // volume, which passes false.
                _ProcessOrder.VolumeAttractModeMaster = int.Parse(item.Value);

                ResolveTemplate(true);
            }

            internal void SortModel(OptionsListItem item)
            {
                item.Value = _ProcessOrder.VolumeAttractModeMaster.ToString();
            }

            internal string RemoveModel()
            {
                return specificationOrder.VolumeAttractModeMaster.ToString();
            }

            internal void SelectModel(OptionsListItem item)
            {
                _ProcessOrder.VolumeAttractModeNavigationSound = int.Parse(item.Value);

                ResolveTemplate(true);
            }

            internal void RunModel(OptionsListItem item)
            {
                item.Value = _ProcessOrder.VolumeAttractModeNavigationSound.ToString();
            }

            internal string RestartModel()
            {
                return specificationOrder.VolumeAttractModeNavigationSound.ToString();
            }

            internal void SetupModel(OptionsListItem item)
            {
                // Only the number is stored. No volume update is requested here.
                _ProcessOrder.VolumeBackgroundMusic = int.Parse(item.Value);
            }

            internal void DisableModel(OptionsListItem item)
            {
                item.Value = _ProcessOrder.VolumeBackgroundMusic.ToString();
            }

            internal string ExcludeModel()
            {
                return specificationOrder.VolumeBackgroundMusic.ToString();
            }
        }

        /// <summary>
        /// Transition names are strings copied verbatim, with no parsing, so these handlers have no
        /// exception path of their own and accept any string, including null. comparatorOrder holds
        /// the edited values. _MerchantOrder is only read, for the defaults. Both must be assigned
        /// before use.
        /// </summary>
        private sealed class TransitionOptionHandlers
        {
            public BigBoxSettings comparatorOrder;

            public BigBoxSettings _MerchantOrder;

            internal void QueryModel(OptionsListItem item)
            {
                comparatorOrder.ScreenTransition = item.Value;
            }

            internal void ListModel(OptionsListItem item)
            {
                item.Value = comparatorOrder.ScreenTransition;
            }

            internal string AddModel()
            {
                return _MerchantOrder.ScreenTransition;
            }

            internal void CancelModel(OptionsListItem item)
            {
                comparatorOrder.FiltersBackgroundTransition = item.Value;
            }

            internal void ConnectModel(OptionsListItem item)
            {
                item.Value = comparatorOrder.FiltersBackgroundTransition;
            }

            internal string RegisterModel()
            {
                return _MerchantOrder.FiltersBackgroundTransition;
            }

            internal void IncludeModel(OptionsListItem item)
            {
                comparatorOrder.GameBackgroundTransition = item.Value;
            }

            internal void VerifyModel(OptionsListItem item)
            {
                item.Value = comparatorOrder.GameBackgroundTransition;
            }

            internal string NewModel()
            {
                return _MerchantOrder.GameBackgroundTransition;
            }

            internal void LogoutModel(OptionsListItem item)
            {
                comparatorOrder.GameMainImageTransition = item.Value;
            }

            internal void GetModel(OptionsListItem item)
            {
                item.Value = comparatorOrder.GameMainImageTransition;
            }

            internal string SetModel()
            {
                return _MerchantOrder.GameMainImageTransition;
            }

            internal void RevertModel(OptionsListItem item)
            {
                comparatorOrder.GameImageVideoTransition = item.Value;
            }

            internal void CheckValue(OptionsListItem item)
            {
                item.Value = comparatorOrder.GameImageVideoTransition;
            }

            internal string CollectValue()
            {
                return _MerchantOrder.GameImageVideoTransition;
            }

            internal void FindValue(OptionsListItem item)
            {
                comparatorOrder.GamesListTransition = item.Value;
            }

            internal void EnableValue(OptionsListItem item)
            {
                item.Value = comparatorOrder.GamesListTransition;
            }

            internal string WriteValue()
            {
                return _MerchantOrder.GamesListTransition;
            }

            internal void PatchValue(OptionsListItem item)
            {
                comparatorOrder.GameDetailsTransition = item.Value;
            }

            internal void InterruptValue(OptionsListItem item)
            {
                item.Value = comparatorOrder.GameDetailsTransition;
            }

            internal string TestValue()
            {
                return _MerchantOrder.GameDetailsTransition;
            }

            internal void DefineValue(OptionsListItem item)
            {
                comparatorOrder.GameCoverFlowDetailsTransition = item.Value;
            }

            internal void PostValue(OptionsListItem item)
            {
                item.Value = comparatorOrder.GameCoverFlowDetailsTransition;
            }

            internal string CustomizeValue()
            {
                return _MerchantOrder.GameCoverFlowDetailsTransition;
            }

            internal void ForgotValue(OptionsListItem item)
            {
                comparatorOrder.FiltersImageTransition = item.Value;
            }

            internal void CreateValue(OptionsListItem item)
            {
                item.Value = comparatorOrder.FiltersImageTransition;
            }

            internal string OrderValue()
            {
                return _MerchantOrder.FiltersImageTransition;
            }

            internal void StartValue(OptionsListItem item)
            {
                comparatorOrder.FiltersBoxesTransition = item.Value;
            }

            internal void FlushValue(OptionsListItem item)
            {
                item.Value = comparatorOrder.FiltersBoxesTransition;
            }

            internal string ValidateValue()
            {
                return _MerchantOrder.FiltersBoxesTransition;
            }

            internal void PublishValue(OptionsListItem item)
            {
                comparatorOrder.FiltersPlatformVideoTransition = item.Value;
            }

            internal void ReflectValue(OptionsListItem item)
            {
                item.Value = comparatorOrder.FiltersPlatformVideoTransition;
            }

            internal string ReadValue()
            {
                return _MerchantOrder.FiltersPlatformVideoTransition;
            }

            internal void CallValue(OptionsListItem item)
            {
                comparatorOrder.PlatformDetailsTransition = item.Value;
            }

            internal void UpdateValue(OptionsListItem item)
            {
                item.Value = comparatorOrder.PlatformDetailsTransition;
            }

            internal string PushValue()
            {
                return _MerchantOrder.PlatformDetailsTransition;
            }

            internal void InstantiateValue(OptionsListItem item)
            {
                comparatorOrder.PlatformsListTransition = item.Value;
            }

            internal void ChangeValue(OptionsListItem item)
            {
                item.Value = comparatorOrder.PlatformsListTransition;
            }

            internal string InsertValue()
            {
                return _MerchantOrder.PlatformsListTransition;
            }
        }

        /// <summary>
        /// m_PropertyOrder holds the edited values, and repositoryOrder is only read, for the
        /// defaults. Both are public and must be assigned before any handler runs.
        /// </summary>
        private sealed class ImageOptionHandlers
        {
            public BigBoxSettings m_PropertyOrder;

            public BigBoxSettings repositoryOrder;

            /// <summary>
            /// The image type string is stored verbatim with no check.
            /// </summary>
            internal void PopValue(OptionsListItem item)
            {
                m_PropertyOrder.GameImageType = item.Value;
            }

            internal void MapValue(OptionsListItem item)
            {
                item.Value = m_PropertyOrder.GameImageType;
            }

            internal void CountValue(OptionsCheckBoxItem item)
            {
                m_PropertyOrder.GameDetailsClearLogos = item.Value;
            }

            internal void InitValue(OptionsCheckBoxItem item)
            {
                item.Value = m_PropertyOrder.GameDetailsClearLogos;
            }

            internal bool DestroyValue()
            {
                return repositoryOrder.GameDetailsClearLogos;
            }

            internal void PrepareValue(OptionsCheckBoxItem item)
            {
                m_PropertyOrder.GamesListPlatformClearLogos = item.Value;
            }

            internal void CompareValue(OptionsCheckBoxItem item)
            {
                item.Value = m_PropertyOrder.GamesListPlatformClearLogos;
            }

            internal bool AwakeValue()
            {
                return repositoryOrder.GamesListPlatformClearLogos;
            }

            internal void RateValue(OptionsCheckBoxItem item)
            {
                m_PropertyOrder.ShowPlatformBannerImages = item.Value;
            }

            internal void ResetValue(OptionsCheckBoxItem item)
            {
                item.Value = m_PropertyOrder.ShowPlatformBannerImages;
            }

            internal bool PrintValue()
            {
                return repositoryOrder.ShowPlatformBannerImages;
            }

            internal void ConcatValue(OptionsCheckBoxItem item)
            {
                m_PropertyOrder.FiltersPlatformFanartBackgrounds = item.Value;
            }

            internal void InvokeValue(OptionsCheckBoxItem item)
            {
                item.Value = m_PropertyOrder.FiltersPlatformFanartBackgrounds;
            }

            internal bool AssetValue()
            {
                return repositoryOrder.FiltersPlatformFanartBackgrounds;
            }

            internal void FillValue(OptionsCheckBoxItem item)
            {
                m_PropertyOrder.FiltersPlatformDeviceImageBackgrounds = item.Value;
            }

            internal void CloneValue(OptionsCheckBoxItem item)
            {
                item.Value = m_PropertyOrder.FiltersPlatformDeviceImageBackgrounds;
            }

            internal bool ComputeValue()
            {
                return repositoryOrder.FiltersPlatformDeviceImageBackgrounds;
            }

            internal void ManageValue(OptionsCheckBoxItem item)
            {
                m_PropertyOrder.FiltersPlatformClearLogoBackgrounds = item.Value;
            }

            internal void VisitValue(OptionsCheckBoxItem item)
            {
                item.Value = m_PropertyOrder.FiltersPlatformClearLogoBackgrounds;
            }

            internal bool DeleteValue()
            {
                return repositoryOrder.FiltersPlatformClearLogoBackgrounds;
            }

            internal void StopValue(OptionsCheckBoxItem item)
            {
                m_PropertyOrder.FiltersRandomGameImageBackgrounds = item.Value;
            }

            internal void ResolveValue(OptionsCheckBoxItem item)
            {
                item.Value = m_PropertyOrder.FiltersRandomGameImageBackgrounds;
            }

            internal bool CalcValue()
            {
                return repositoryOrder.FiltersRandomGameImageBackgrounds;
            }

            internal void SearchValue(OptionsCheckBoxItem item)
            {
                m_PropertyOrder.FiltersPreferPlatformClearLogo = item.Value;
            }

            internal void MoveValue(OptionsCheckBoxItem item)
            {
                item.Value = m_PropertyOrder.FiltersPreferPlatformClearLogo;
            }

            internal bool CalculateValue()
            {
                return repositoryOrder.FiltersPreferPlatformClearLogo;
            }

            internal void LoginValue(OptionsListItem item)
            {
                // The flag is raised only when the chosen string differs from the stored one by
                // ordinal comparison. Picking the current quality again leaves
                // CoverFlowImageQualityChanged as it was. Nothing here clears the flag, so once
                // set it stays true through later selections, including a switch back to the first
                // value. ImageOptionHandlers is not partial and OptionsPages is static, so the
                // flag is a static member of OptionsPages, shared by every handler instance.
                if (m_PropertyOrder.CoverFlowImageQuality != item.Value)
                {
                    m_PropertyOrder.CoverFlowImageQuality = item.Value;

                    CoverFlowImageQualityChanged = true;
                }
            }

            internal void SortValue(OptionsListItem item)
            {
                item.Value = m_PropertyOrder.CoverFlowImageQuality;
            }

            internal string RemoveValue()
            {
                return repositoryOrder.CoverFlowImageQuality;
            }

            internal void ViewValue(OptionsListItem item)
            {
                // "40" becomes 40. No clamp is applied, so an out-of-range number is stored as
                // given. Bad text throws FormatException, and the old opacity stays.
                m_PropertyOrder.CoverFlowReflectionOpacity = int.Parse(item.Value);
            }

            internal void SelectValue(OptionsListItem item)
            {
                item.Value = m_PropertyOrder.CoverFlowReflectionOpacity.ToString();
            }

            internal string RunValue()
            {
                return repositoryOrder.CoverFlowReflectionOpacity.ToString();
            }
        }

        /// <summary>
        /// advisorOrder holds the edited values, and _ResolverOrder is only read, for the defaults.
        /// Both must be assigned before use.
        /// </summary>
        private sealed class VideoOptionHandlers
        {
            public BigBoxSettings advisorOrder;

            public BigBoxSettings _ResolverOrder;

            internal void RestartValue(OptionsListItem item)
            {
                // The engine name is stored verbatim. Nothing is reloaded here, so the choice
                // takes effect only where VideoPlaybackEngine is later read.
                advisorOrder.VideoPlaybackEngine = item.Value;
            }

            internal void SetupValue(OptionsListItem item)
            {
                item.Value = advisorOrder.VideoPlaybackEngine;
            }

            internal void DisableValue(OptionsCheckBoxItem item)
            {
                advisorOrder.GamesUseBackgroundVideos = item.Value;
            }

            internal void ExcludeValue(OptionsCheckBoxItem item)
            {
                item.Value = advisorOrder.GamesUseBackgroundVideos;
            }

            internal bool QueryValue()
            {
                return _ResolverOrder.GamesUseBackgroundVideos;
            }

            internal void ListValue(OptionsCheckBoxItem item)
            {
                advisorOrder.PlatformsUseBackgroundVideos = item.Value;
            }

            internal void AddValue(OptionsCheckBoxItem item)
            {
                item.Value = advisorOrder.PlatformsUseBackgroundVideos;
            }

            internal bool CancelValue()
            {
                return _ResolverOrder.PlatformsUseBackgroundVideos;
            }

            internal void ConnectValue(OptionsCheckBoxItem item)
            {
                advisorOrder.PlatformsUseRandomGameVideos = item.Value;
            }

            internal void RegisterValue(OptionsCheckBoxItem item)
            {
                item.Value = advisorOrder.PlatformsUseRandomGameVideos;
            }

            internal bool IncludeValue()
            {
                return _ResolverOrder.PlatformsUseRandomGameVideos;
            }
        }

        private sealed partial class ViewOptionHandlers
        {
            /// <summary>
            /// _ParameterOrder holds the edited values, and invocationOrder is only read, for the
            /// defaults. Both are public and must be assigned before any handler runs.
            /// </summary>
            public BigBoxSettings _ParameterOrder;

            public BigBoxSettings invocationOrder;

            internal void VerifyValue(OptionsListItem item)
            {
                // The theme is stored before ResetPlatformPlaylistThemes runs. The reset happens
                // on every call, even when the same theme is picked again. CoverFlowImageQuality,
                // by contrast, compares first.
                _ParameterOrder.Theme = item.Value;

                ResetPlatformPlaylistThemes();
            }

            internal void NewValue(OptionsListItem item)
            {
                item.Value = _ParameterOrder.Theme;
            }

            internal void LogoutValue(OptionsListItem item)
            {
                // The view name is stored verbatim with no check.
                _ParameterOrder.DefaultView = item.Value;
            }

            internal void GetValue(OptionsListItem item)
            {
                item.Value = _ParameterOrder.DefaultView;
            }

            internal void SetValue(OptionsCheckBoxItem item)
            {
                _ParameterOrder.RememberViewForEachPlatform = item.Value;
            }

            internal void RevertValue(OptionsCheckBoxItem item)
            {
                item.Value = _ParameterOrder.RememberViewForEachPlatform;
            }

            internal bool CheckRules()
            {
                return invocationOrder.RememberViewForEachPlatform;
            }

            internal void CollectRules(OptionsListItem item)
            {
                _ParameterOrder.PlatformsListView = item.Value;
            }

            internal void FindRules(OptionsListItem item)
            {
                item.Value = _ParameterOrder.PlatformsListView;
            }

            internal string EnableRules()
            {
                return invocationOrder.PlatformsListView;
            }

            internal void WriteRules(OptionsListItem item)
            {
                _ParameterOrder.GamesListView = item.Value;
            }

            internal void PatchRules(OptionsListItem item)
            {
                item.Value = _ParameterOrder.GamesListView;
            }

            internal string InterruptRules()
            {
                return invocationOrder.GamesListView;
            }

            internal void TestRules(OptionsListItem item)
            {
                // "5" becomes 5. No lower or upper bound is applied here. Bad text throws
                // FormatException, and the old speed stays.
                _ParameterOrder.WheelMinimumSpeed = int.Parse(item.Value);
            }

            internal void DefineRules(OptionsListItem item)
            {
                item.Value = _ParameterOrder.WheelMinimumSpeed.ToString();
            }

            internal string PostRules()
            {
                return invocationOrder.WheelMinimumSpeed.ToString();
            }

            internal void CustomizeRules(OptionsCheckBoxItem item)
            {
                // The easing flag is only stored. Nothing is refreshed here.
                _ParameterOrder.WheelEasing = item.Value;
            }
        }
    }
}
