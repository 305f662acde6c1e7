/*
 * Builds the views that Caliburn.Micro's ViewLocator asks for in BigBox by loading theme XAML
 * files from disk, and falls back to compiled view classes only when no Default theme file exists.
 * The constructor installs GetOrCreateView as the locator hook. That method picks the active theme
 * from the global setting, a platform's own theme or an override, and prepares the theme when the
 * choice changes. It then sends the request to the startup, shutdown, pause, marquee or
 * per-platform builders, or to a generic theme lookup. Each builder walks a fixed list of
 * candidate files from most to least specific, rewrites placeholder tokens in the winning file and
 * parses the text with XamlReader. Three static fields remember which theme was last prepared, so
 * copying happens only when the selection changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Caliburn.Micro;
using Meta.Vlc;
using Microsoft.Win32;
using Unbroken;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.BigBox.Properties;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.BigBox.Views;
using Unbroken.ValtaLor.Windows.Data;
using File = System.IO.File;
using MessageBox = System.Windows.Forms.MessageBox;
using Resources = Unbroken.ValtaLor.Windows.BigBox.Properties.BadThemeFiles;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.BigBox;

/// <summary>
/// Caliburn.Micro bootstrapper. Apart from the constructor, SelectAssemblies and OnStartup, every
/// member is a static helper reached from GetOrCreateView.
/// </summary>
public sealed class Bootstrapper : BootstrapperBase
{
   /// <summary>
   /// Theme that GetOrCreateView last prepared. It starts null, so the first ordinary view request
   /// normally prepares the theme again, even though OnStartup already did so for the global theme.
   /// </summary>
   private static String _currentTheme;

   /// <summary>
   /// Startup theme folder that was last copied. CreateStartupView and CreateShutdownView share it
   /// because both read the StartupTheme setting, so whichever runs first does the copy for both.
   /// </summary>
   private static String _currentStartupTheme;
   /// <summary>
   /// Pause theme folder that CreatePauseView last copied. It is compared by string value on each
   /// call.
   /// </summary>
   private static String _currentPauseTheme;

   /// <summary>
   /// base(true) ties the bootstrapper to the WPF Application, so OnStartup runs when the
   /// application starts.
   /// </summary>
   public Bootstrapper()
      : base( true )
   {
      Initialize();
      // From here on, every view Caliburn resolves goes through GetOrCreateView. That method tries
      // theme XAML files first and creates compiled view classes only as a last resort.
      ViewLocator.GetOrCreateViewType = GetOrCreateView;

      // View models in the shared ViewModels namespace map to View-suffixed names in the shared
      // Views namespace and in this assembly's BigBox.Views namespace. GetOrCreateView switches on
      // the Name of the resulting type.
      ViewLocator.AddSubNamespaceMapping( "Unbroken.ValtaLor.Windows.ViewModels", "Unbroken.ValtaLor.Windows.Views", "View" );
      ViewLocator.AddSubNamespaceMapping( "Unbroken.ValtaLor.Windows.ViewModels", "Unbroken.ValtaLor.Windows.BigBox.Views", "View" );
   }

   protected override IEnumerable<Assembly> SelectAssemblies()
   {
      // Caliburn scans only these two assemblies for views and view models: the executing one and
      // the one that defines WpfTools.
      return new[] {Assembly.GetExecutingAssembly(), Assembly.GetAssembly( typeof (WpfTools) )};
   }

   protected override void OnStartup( Object sender, StartupEventArgs e )
   {
      // Plugins and XAML for the global theme are prepared before either root window exists. Each
      // DisplayRootViewFor then resolves its view through GetOrCreateView, which reads theme
      // files.
      App.LoadThemePlugins( Root.DataManager.GetGlobalBigBoxSettings().Theme );
      App.CopyThemeXaml( Root.DataManager.GetGlobalBigBoxSettings().Theme );
      // Two root windows are opened: the main screen first, then the marquee.
      DisplayRootViewFor<MainViewModel>();
      DisplayRootViewFor<MarqueeViewModel>();
   }

   /// <summary>
   /// Wraps the body of a marquee UserControl in a Grid layout chosen by the
   /// MarqueeScreenCompatibilityMode setting. With mode None the text comes back unchanged. The
   /// XAML is split into head, body and tail by plain string search, not by parsing, and the
   /// argument is cast to String at each use.
   /// </summary>
   private static String ApplyMarqueeCompatibilityMode( Object xaml )
   {
      var compatibilityMode = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().MarqueeScreenCompatibilityMode;

      if ( compatibilityMode != MarqueeScreenCompatibilityMode.None )
      {
         // The body starts at the first '<' after the 12-character '<UserControl' tag name, which
         // is the first child element. For '<UserControl x:Class="A"><Image/></UserControl>' the
         // search begins right after 'UserControl' and stops at '<Image'.
         var contentStart = ( (String)xaml ).IndexOf( "<", ( (String)xaml ).IndexOf( "<UserControl", StringComparison.OrdinalIgnoreCase ) + 12,
                                                   StringComparison.OrdinalIgnoreCase );
         // When a resources section exists, the body starts after its 24-character closing tag
         // instead. The resources stay in the head and are not wrapped.
         if ( ((String)xaml).Contains( "</UserControl.Resources>" ) )
         {
            contentStart = ( (String)xaml ).IndexOf( "</UserControl.Resources>", StringComparison.OrdinalIgnoreCase ) + 24;
         }

         // The body ends at the last closing UserControl tag, so that tag and anything after it
         // form the tail.
         var contentEnd = ( (String)xaml ).LastIndexOf( "</UserControl", StringComparison.OrdinalIgnoreCase );

         var head = ( (String)xaml ).Substring( 0, contentStart );
         // If no closing tag exists, contentEnd is -1 and Substring throws
         // ArgumentOutOfRangeException. CreateMarqueeView does not catch it.
         var content = ( (String)xaml ).Substring( contentStart, contentEnd - contentStart );
         var tail = ( (String)xaml ).Substring( contentEnd );

         // Every wrapper is an outer stretched Grid split into star-sized rows, with the original
         // body placed inside an inner Grid in one of those rows.
         switch ( compatibilityMode )
         {
            // Rows of 1*, 2* and 1* give the middle row half the height. Scaling it by 2
            // vertically around its centre (RenderTransformOrigin 0.5 0.5) spreads it over the
            // full height. On a 400-pixel-high marquee the middle row is 200 pixels and renders
            // 400 high.
            case MarqueeScreenCompatibilityMode.HalfSizeStretched:
               content = @"<Grid VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"">
                        <Grid.RowDefinitions>
                            <RowDefinition Height=""1*"" />
                            <RowDefinition Height=""2*"" />
                            <RowDefinition Height=""1*"" />
                        </Grid.RowDefinitions>
                        <Grid Grid.Row=""1"" VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"" RenderTransformOrigin=""0.5 0.5"">
                            <Grid.RenderTransform>
                                <ScaleTransform ScaleY=""2"" />
                            </Grid.RenderTransform>
                        " + content +
               @"
                            </Grid>
                        </Grid>
                        ";
               break;
            // Three equal rows give a middle row one third high, scaled 3 times around its centre.
            // A 300-pixel marquee gets a 100-pixel row drawn 300 high.
            case MarqueeScreenCompatibilityMode.ThirdSizeStretched:
               content = @"<Grid VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"">
                        <Grid.RowDefinitions>
                            <RowDefinition Height=""1*"" />
                            <RowDefinition Height=""1*"" />
                            <RowDefinition Height=""1*"" />
                        </Grid.RowDefinitions>
                        <Grid Grid.Row=""1"" VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"" RenderTransformOrigin=""0.5 0.5"">
                            <Grid.RenderTransform>
                                <ScaleTransform ScaleY=""3"" />
                            </Grid.RenderTransform>
                        " + content +
               @"
                            </Grid>
                        </Grid>
                        ";
               break;
            // Two equal rows with the body in row 0, so the design fills only the top half at half
            // height, without scaling.
            case MarqueeScreenCompatibilityMode.BottomHalfCutOff:
               content = @"<Grid VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"">
                        <Grid.RowDefinitions>
                            <RowDefinition Height=""*"" />
                            <RowDefinition Height=""*"" />
                        </Grid.RowDefinitions>
                        <Grid Grid.Row=""0"" VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"">
                        " + content +
               @"
                            </Grid>
                        </Grid>
                        ";
               break;
            // The same two equal rows, with the body in row 1, the lower half.
            case MarqueeScreenCompatibilityMode.TopHalfCutOff:
               content = @"<Grid VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"">
                        <Grid.RowDefinitions>
                            <RowDefinition Height=""*"" />
                            <RowDefinition Height=""*"" />
                        </Grid.RowDefinitions>
                        <Grid Grid.Row=""1"" VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"">
                        " + content +
               @"
                            </Grid>
                        </Grid>
                        ";
               break;
            // Three equal rows with the body in row 0, so only the top third is used, unscaled.
            case MarqueeScreenCompatibilityMode.BottomTwoThirdsCutOff:
               content = @"<Grid VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"">
                        <Grid.RowDefinitions>
                            <RowDefinition Height=""*"" />
                            <RowDefinition Height=""*"" />
                            <RowDefinition Height=""*"" />
                        </Grid.RowDefinitions>
                        <Grid Grid.Row=""0"" VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"">
                        " + content +
               @"
                            </Grid>
                        </Grid>
                        ";
               break;
            // Three equal star rows, with the body in an unscaled inner Grid at the row index
            // written in its Grid.Row attribute.
            case MarqueeScreenCompatibilityMode.TopTwoThirdsCutOff:
               content = @"<Grid VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"">
                        <Grid.RowDefinitions>
                            <RowDefinition Height=""*"" />
                            <RowDefinition Height=""*"" />
                            <RowDefinition Height=""*"" />
                        </Grid.RowDefinitions>
                        <Grid Grid.Row=""3"" VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"">
                        " + content +
               @"
                            </Grid>
                        </Grid>
                        ";
               break;
            // Three equal rows with the body in the middle row, using the central third of the
            // height unscaled.
            case MarqueeScreenCompatibilityMode.TopAndBottomOneThirdCutOff:
               content = @"<Grid VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"">
                        <Grid.RowDefinitions>
                            <RowDefinition Height=""*"" />
                            <RowDefinition Height=""*"" />
                            <RowDefinition Height=""*"" />
                        </Grid.RowDefinitions>
                        <Grid Grid.Row=""1"" VerticalAlignment=""Stretch"" HorizontalAlignment=""Stretch"">
                        " + content +
               @"
                            </Grid>
                        </Grid>
                        ";
               break;
         }

         // A mode not listed in the switch leaves the body as it was, so head, body and tail join
         // back into the original text.
         var result = head + content + tail;
         return result;
      }

      return (String)xaml;
   }

   /// <summary>
   /// Builds a marquee view from theme XAML. viewType is a Type passed as Object and cast to
   /// MemberInfo for its Name, theme is a theme folder name, and platform is the selected platform
   /// or null. Only GameMarqueeView with a platform tries per-platform files.
   /// </summary>
   private static UIElement CreateMarqueeView( Object viewType, Object theme, Object platform )
   {
      // MarqueeIgnoreThemeViews forces the Default theme for the whole lookup, whatever theme is
      // active.
      if ( Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().MarqueeIgnoreThemeViews )
      {
         theme = "Default";
      }

      String result = null;
      // Per-platform candidates have the form Themes/<theme>/Views/GameMarqueeView/<name>.xaml.
      // They are tried with the platform Name, then its ScrapeAs, then the Name and ScrapeAs of
      // the platform from GetActualPlatformFromThisOrParents. CoerceValidFileName turns each name
      // into a file name.
      if ( platform != null && ((MemberInfo)viewType).Name == "GameMarqueeView" )
      {
         result = Path.Combine( NamingHelper.RootFolder, "Themes", (String)theme, "Views", ((MemberInfo)viewType).Name,
                                String.Concat( ((PlatformBase)platform).Name.CoerceValidFileName(), ".xaml" ) );
         if ( !File.Exists( result ) )
         {
            // ScrapeAs replaces the path only when it is set. Otherwise the missing Name path is
            // tested again below and still fails.
            if ( !String.IsNullOrWhiteSpace( ((PlatformBase)platform).ScrapeAs ) )
            {
               result = Path.Combine( NamingHelper.RootFolder, "Themes", (String)theme, "Views", ((MemberInfo)viewType).Name,
                                      String.Concat( ((PlatformBase)platform).ScrapeAs.CoerceValidFileName(), ".xaml" ) );
            }

            if ( !File.Exists( result ) )
            {
               // A null related platform skips the last two candidates, leaving result pointing at
               // a missing file, which the generic fallback then replaces.
               var resultItem2 = ( (Platform)platform ).GetActualPlatformFromThisOrParents();
               if ( resultItem2 != null )
               {
                  result = Path.Combine( NamingHelper.RootFolder, "Themes", (String)theme, "Views", ((MemberInfo)viewType).Name,
                                         String.Concat( resultItem2.Name.CoerceValidFileName(), ".xaml" ) );
                  // The related platform's ScrapeAs is tried only when its Name file is missing.
                  if ( !File.Exists( result ) && !String.IsNullOrWhiteSpace( resultItem2.ScrapeAs ) )
                  {
                     result = Path.Combine( NamingHelper.RootFolder, "Themes", (String)theme, "Views", ((MemberInfo)viewType).Name,
                                            String.Concat( resultItem2.ScrapeAs.CoerceValidFileName(), ".xaml" ) );
                  }
               }
            }
         }
      }

      // The generic fallback covers any marquee type: Themes/<theme>/Views/<ViewName>.xaml, then
      // the same file in the Default theme.
      if ( String.IsNullOrWhiteSpace( result ) || !File.Exists( result ) )
      {
         result = Path.Combine( NamingHelper.RootFolder, "Themes", (String)theme, "Views", String.Concat( ((MemberInfo)viewType).Name, ".xaml" ) );
      }

      if ( !File.Exists( result ) )
      {
         result = Path.Combine( NamingHelper.RootFolder, "Themes", "Default", "Views", String.Concat( ((MemberInfo)viewType).Name, ".xaml" ) );
      }

      // If even the Default file is absent, a TextBlock message is returned instead of throwing.
      if ( File.Exists( result ) )
      {
         var ret = File.ReadAllText( result );
         ret = ret.Replace( "VALTALOR_ROOT_FOLDER", String.Concat( "file:///", NamingHelper.RootFolder.Replace( '\\', '/' ) ) );
         ret = ret.Replace( "Unbroken.ValtaLor.Wpf", "Unbroken.ValtaLor.Windows" );

         if ( !ret.Contains( "clr-namespace:COMMUNITY" ) )
         {
            ret = ret.Replace( "pack://siteoforigin:,,,", String.Concat( "file:///",
                                                          NamingHelper.RootFolder.Replace( '\\', '/' ) ) );
         }

         // MarqueeStretchImages switches Uniform to Fill only where Stretch directly follows one
         // of these four exact attribute texts. Other spellings or attribute orders keep Uniform.
         if ( Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().MarqueeStretchImages )
         {
            ret = ret.Replace( @"BannerImagePath}"" Stretch=""Uniform""", @"BannerImagePath}"" Stretch=""Fill""" )
                  .Replace( @"ImageType=""Marquees"" Stretch=""Uniform""", @"ImageType=""Marquees"" Stretch=""Fill""" )
                  .Replace( @"ImageType=""Banner"" Stretch=""Uniform""", @"ImageType=""Banner"" Stretch=""Fill""" )
                  .Replace( @"MarqueeImagePath}"" Stretch=""Uniform""", @"MarqueeImagePath}"" Stretch=""Fill""" );
         }

         // Compatibility wrapping runs last, on the text after all token replacements.
         ret = ApplyMarqueeCompatibilityMode( ret );


         // The string is written through a StreamWriter (UTF-8 by default) into memory. Flush
         // moves the bytes into the stream, and Position must go back to 0, or XamlReader would
         // start at the end of the written data.
         using ( var memoryStream = new MemoryStream() )
         {
            using ( TextWriter streamWriter = new StreamWriter( memoryStream ) )
            {
               streamWriter.Write( ret );
               streamWriter.Flush();
               memoryStream.Position = 0;

               // Parse errors from XamlReader.Load, and an InvalidCastException for a root that is
               // not a UIElement, propagate to the caller. Nothing in this method catches them.
               return (UIElement)XamlReader.Load( memoryStream );
            }
         }
      }

      return new TextBlock {Text = String.Format( CultureInfo.CurrentCulture, "Cannot create Marquee View." )};
   }

   /// <summary>
   /// Picks the pause screen XAML from the configured pause theme folder. It tries per-platform
   /// files, then the name of the played game's platform, then the theme's Default.xaml, then the
   /// Default pause theme, and finally shows a TextBlock message.
   /// </summary>
   private static UIElement CreatePauseView()
   {
      var pauseThemeFolder = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().PauseTheme;
      // CopyPauseThemeXaml runs only when the configured pause theme differs from the one copied
      // last.
      if ( _currentPauseTheme != pauseThemeFolder )
      {
         App.CopyPauseThemeXaml( pauseThemeFolder );
         _currentPauseTheme = pauseThemeFolder;
      }

      var pauseThemePath = Path.Combine( NamingHelper.RootFolder, "PauseThemes", pauseThemeFolder );

      // The check uses NonPopupActiveViewModel, but the platform comes from ActiveViewModel. If
      // ActiveViewModel is not a GamesViewModelBase, platform is null and the search goes straight
      // to the game being played.
      var viewModel = App.MainViewModel?.NonPopupActiveViewModel as GamesViewModelBase;
      if ( viewModel != null )
      {
         var platform = ( App.MainViewModel.ActiveViewModel as GamesViewModelBase )?.Platform;
         if ( platform != null )
         {
            // Candidates in order: platform Name, its ScrapeAs, then the related platform's Name
            // and ScrapeAs, each as PauseThemes/<theme>/<name>.xaml. The first file that exists is
            // loaded.
            var defaultPath = Path.Combine( pauseThemePath, platform.Name.CoerceValidFileName() + ".xaml" );
            if ( File.Exists( defaultPath ) )
            {
               return LoadView( defaultPath );
            }

            if ( !String.IsNullOrWhiteSpace( platform.ScrapeAs ) )
            {
               defaultPath = Path.Combine( pauseThemePath, platform.ScrapeAs.CoerceValidFileName() + ".xaml" );
               if ( File.Exists( defaultPath ) )
               {
                  return LoadView( defaultPath );
               }
            }

            // A null related platform ends the per-platform search.
            var parentPlatform = platform.GetActualPlatformFromThisOrParents();
            if ( parentPlatform != null )
            {
               defaultPath = Path.Combine( pauseThemePath, parentPlatform.Name.CoerceValidFileName() + ".xaml" );
               if ( File.Exists( defaultPath ) )
               {
                  return LoadView( defaultPath );
               }

               if ( !String.IsNullOrWhiteSpace( parentPlatform.ScrapeAs ) )
               {
                  defaultPath = Path.Combine( pauseThemePath, parentPlatform.ScrapeAs.CoerceValidFileName() + ".xaml" );
                  if ( File.Exists( defaultPath ) )
                  {
                     return LoadView( defaultPath );
                  }
               }
            }
         }
      }

      // GameBeingPlayed.Platform is a plain platform name string, used after CoerceValidFileName.
      // A null or empty value skips this candidate.
      var platformName = App.MainViewModel?.GameBeingPlayed?.Platform;
      if ( !String.IsNullOrEmpty( platformName ) )
      {
         var defaultPath = Path.Combine( pauseThemePath, platformName.CoerceValidFileName() + ".xaml" );
         if ( File.Exists( defaultPath ) )
         {
            return LoadView( defaultPath );
         }
      }

      // If the chosen pause theme has no Default.xaml, the Default pause theme's Default.xaml is
      // used. Both branches end in LoadView, whose parse errors are not caught here.
      var resultInner = Path.Combine( pauseThemePath, "Default.xaml" );
      if ( !File.Exists( resultInner ) )
      {
         resultInner = Path.Combine( NamingHelper.RootFolder, "PauseThemes", "Default", "Default.xaml" );
         if ( !File.Exists( resultInner ) )
         {
            return new TextBlock
                   {
                      Text = String.Format( CultureInfo.CurrentCulture,
                                            "Cannot create PauseView." )
                   };
         }

         return LoadView( resultInner );
      }

      return LoadView( resultInner );
   }

   /// <summary>
   /// Same search order as CreatePauseView, rooted at StartupThemes/&lt;StartupTheme&gt;, with file
   /// names equal to the coerced platform name plus .xaml.
   /// </summary>
   private static UIElement CreateStartupView()
   {
      var startupThemeFolder = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().StartupTheme;
      if ( _currentStartupTheme != startupThemeFolder )
      {
         // The theme is copied once per change of the setting. The cached name is shared with
         // CreateShutdownView.
         App.CopyStartupThemeXaml( startupThemeFolder );
         _currentStartupTheme = startupThemeFolder;
      }

      var startupThemePath = Path.Combine( NamingHelper.RootFolder, "StartupThemes", startupThemeFolder );

      var viewModel = App.MainViewModel?.NonPopupActiveViewModel as GamesViewModelBase;
      if ( viewModel != null )
      {
         var platform = ( App.MainViewModel.ActiveViewModel as GamesViewModelBase )?.Platform;
         if ( platform != null )
         {
            var defaultPath = Path.Combine( startupThemePath, String.Concat( platform.Name.CoerceValidFileName(), ".xaml" ) );
            if ( File.Exists( defaultPath ) )
            {
               return LoadView( defaultPath );
            }

            if ( !String.IsNullOrWhiteSpace( platform.ScrapeAs ) )
            {
               defaultPath = Path.Combine( startupThemePath, String.Concat( platform.ScrapeAs.CoerceValidFileName(), ".xaml" ) );
               if ( File.Exists( defaultPath ) )
               {
                  return LoadView( defaultPath );
               }
            }

            // The related platform's ScrapeAs is tried only when its Name file is missing. The
            // else branch loads the Name file directly.
            var parentPlatform = platform.GetActualPlatformFromThisOrParents();
            if ( parentPlatform != null )
            {
               defaultPath = Path.Combine( startupThemePath, String.Concat( parentPlatform.Name.CoerceValidFileName(), ".xaml" ) );
               if ( !File.Exists( defaultPath ) )
               {
                  if ( !String.IsNullOrWhiteSpace( parentPlatform.ScrapeAs ) )
                  {
                     defaultPath = Path.Combine( startupThemePath, String.Concat( parentPlatform.ScrapeAs.CoerceValidFileName(), ".xaml" ) );
                     if ( File.Exists( defaultPath ) )
                     {
                        return LoadView( defaultPath );
                     }
                  }
               }
               else
               {
                  return LoadView( defaultPath );
               }
            }
         }
      }

      // This is the played game's platform name string. A null or empty value moves on to the
      // theme defaults.
      var getDefault = App.MainViewModel?.GameBeingPlayed?.Platform;
      if ( !String.IsNullOrEmpty( getDefault ) )
      {
         var defaultPath = Path.Combine( startupThemePath, String.Concat( getDefault.CoerceValidFileName(), ".xaml" ) );
         if ( File.Exists( defaultPath ) )
         {
            return LoadView( defaultPath );
         }
      }

      // The theme's own Default.xaml comes before the Default startup theme. If neither exists, a
      // TextBlock message is shown.
      var resultInner = Path.Combine( startupThemePath, "Default.xaml" );
      if ( File.Exists( resultInner ) )
      {
         return LoadView( resultInner );
      }

      resultInner = Path.Combine( NamingHelper.RootFolder, "StartupThemes", "Default", "Default.xaml" );
      if ( !File.Exists( resultInner ) )
      {
         return new TextBlock
                {
                   Text = String.Format( CultureInfo.CurrentCulture,
                                         "Cannot create StartupView." )
                };
      }

      return LoadView( resultInner );
   }

   /// <summary>
   /// Shutdown screens live in the startup theme folders and carry a ' Shutdown' suffix. A platform
   /// named Arcade maps to 'Arcade Shutdown.xaml'. The fallbacks are 'Default Shutdown.xaml' in the
   /// theme, then the same file in StartupThemes/Default, then a TextBlock.
   /// </summary>
   private static UIElement CreateShutdownView()
   {
      // Reads the StartupTheme setting and shares _currentStartupTheme with CreateStartupView, so
      // moving between startup and shutdown screens does not copy the same theme twice.
      var shutdownThemeFolder = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().StartupTheme;
      if ( _currentStartupTheme != shutdownThemeFolder )
      {
         App.CopyStartupThemeXaml( shutdownThemeFolder );
         _currentStartupTheme = shutdownThemeFolder;
      }

      var shutdownThemePath = Path.Combine( NamingHelper.RootFolder, "StartupThemes", shutdownThemeFolder );

      var viewModel = App.MainViewModel?.NonPopupActiveViewModel as GamesViewModelBase;
      if ( viewModel != null )
      {
         var platform = ( App.MainViewModel.ActiveViewModel as GamesViewModelBase )?.Platform;
         if ( platform != null )
         {
            // This is the nested form of the same order: Name, ScrapeAs, related platform Name,
            // then its ScrapeAs. The final else loads the Name file as soon as it exists.
            var defaultPath = Path.Combine( shutdownThemePath, String.Concat( platform.Name.CoerceValidFileName(), " Shutdown.xaml" ) );
            if ( !File.Exists( defaultPath ) )
            {
               if ( !String.IsNullOrWhiteSpace( platform.ScrapeAs ) )
               {
                  defaultPath = Path.Combine( shutdownThemePath, String.Concat( platform.ScrapeAs.CoerceValidFileName(), " Shutdown.xaml" ) );
                  if ( File.Exists( defaultPath ) )
                  {
                     return LoadView( defaultPath );
                  }
               }

               var parentPlatform = platform.GetActualPlatformFromThisOrParents();
               if ( parentPlatform != null )
               {
                  defaultPath = Path.Combine( shutdownThemePath, String.Concat( parentPlatform.Name.CoerceValidFileName(), " Shutdown.xaml" ) );
                  if ( !File.Exists( defaultPath ) )
                  {
                     if ( !String.IsNullOrWhiteSpace( parentPlatform.ScrapeAs ) )
                     {
                        defaultPath = Path.Combine( shutdownThemePath, String.Concat( parentPlatform.ScrapeAs.CoerceValidFileName(),
                                                                                      " Shutdown.xaml" ) );
                        if ( File.Exists( defaultPath ) )
                        {
                           return LoadView( defaultPath );
                        }
                     }
                  }
                  else
                  {
                     return LoadView( defaultPath );
                  }
               }
            }
            else
            {
               return LoadView( defaultPath );
            }
         }
      }

      // This uses the played game's platform name with the ' Shutdown' suffix, and is skipped when
      // empty.
      var getDefault = App.MainViewModel?.GameBeingPlayed?.Platform;
      if ( !String.IsNullOrEmpty( getDefault ) )
      {
         var defaultPath = Path.Combine( shutdownThemePath, String.Concat( getDefault.CoerceValidFileName(), " Shutdown.xaml" ) );
         if ( File.Exists( defaultPath ) )
         {
            return LoadView( defaultPath );
         }
      }

      var resultInner = Path.Combine( shutdownThemePath, "Default Shutdown.xaml" );
      if ( File.Exists( resultInner ) )
      {
         return LoadView( resultInner );
      }

      resultInner = Path.Combine( NamingHelper.RootFolder, "StartupThemes", "Default", "Default Shutdown.xaml" );

      if ( File.Exists( resultInner ) )
      {
         return LoadView( resultInner );
      }

      return new TextBlock
             {
                Text = String.Format( CultureInfo.CurrentCulture,
                                      "Cannot create ShutdownView." )
             };
   }

   /// <summary>
   /// Used when the selected games view is filtered by platform. It tries per-platform files under
   /// the view's folder, then the theme's generic view, then the Default theme's view, then
   /// compiled fallbacks. A candidate that exists but fails to parse is reported, and the search
   /// moves on to the next candidate.
   /// </summary>
   private static UIElement CreatePlatformView( Type viewType, Object viewModel, Object theme )
   {
      // path1 is the per-view folder Themes/<theme>/Views/<ViewName>. Per-platform files inside it
      // are named after the coerced platform names.
      var path1 = Path.Combine( Path.Combine( NamingHelper.RootFolder, "Themes", (String)theme, "Views" ), viewType.Name );

      var platform = ( (GamesViewModelBase)viewModel ).Platform;
      if ( platform != null )
      {
         var defaultPath = Path.Combine( path1, String.Concat( platform.Name.CoerceValidFileName(), ".xaml" ) );
         if ( File.Exists( defaultPath ) )
         {
            try
            {
               return LoadView( defaultPath );
            }
            catch ( Exception exception )
            {
               // Parse failures are not rethrown. The exception is handed to Threading.Queue,
               // where a two-second Sleep comes before Threading.Invoke shows the
               // ErrorOccurredParsingView message at Input priority. This method then carries on
               // with the next candidate.
               Threading.Queue( () =>
                                {
                                   Thread.Sleep( 2000 );
                                   Threading.Invoke( () =>
                                                     MessageBox.Show( String.Format( CultureInfo.CurrentCulture, Strings.ErrorOccurredParsingView,
                                                                                     viewType.Name,
                                                                                     exception ) ), DispatcherPriority.Input );
                                } );
            }
         }

         if ( !String.IsNullOrWhiteSpace( platform.ScrapeAs ) )
         {
            defaultPath = Path.Combine( path1, String.Concat( platform.ScrapeAs.CoerceValidFileName(), ".xaml" ) );
            if ( File.Exists( defaultPath ) )
            {
               try
               {
                  return LoadView( defaultPath );
               }
               catch ( Exception expr )
               {
                  Threading.Queue( () =>
                                   {
                                      Thread.Sleep( 2000 );
                                      Threading.Invoke( () =>
                                                        MessageBox.Show( String.Format( CultureInfo.CurrentCulture, Strings.ErrorOccurredParsingView,
                                                                                        viewType.Name,
                                                                                        expr ) ), DispatcherPriority.Input );
                                   } );
               }
            }
         }

         // The related platform is tried by Name and then by ScrapeAs, with the same error
         // reporting for each.
         var parentPlatform = platform.GetActualPlatformFromThisOrParents();
         if ( parentPlatform != null )
         {
            defaultPath = Path.Combine( path1, String.Concat( parentPlatform.Name.CoerceValidFileName(), ".xaml" ) );
            if ( File.Exists( defaultPath ) )
            {
               try
               {
                  return LoadView( defaultPath );
               }
               catch ( Exception ex )
               {
                  Threading.Queue( () =>
                                   {
                                      Thread.Sleep( 2000 );
                                      Threading.Invoke( () =>
                                                        MessageBox.Show( String.Format( CultureInfo.CurrentCulture, Strings.ErrorOccurredParsingView,
                                                                                        viewType.Name,
                                                                                        ex ) ), DispatcherPriority.Input );
                                   } );
               }
            }

            if ( !String.IsNullOrWhiteSpace( parentPlatform.ScrapeAs ) )
            {
               defaultPath = Path.Combine( path1, String.Concat( parentPlatform.ScrapeAs.CoerceValidFileName(), ".xaml" ) );
               if ( File.Exists( defaultPath ) )
               {
                  try
                  {
                     return LoadView( defaultPath );
                  }
                  catch ( Exception exception )
                  {
                     Threading.Queue( () =>
                                      {
                                         Thread.Sleep( 2000 );
                                         Threading.Invoke( () =>
                                                           MessageBox.Show( String.Format( CultureInfo.CurrentCulture, Strings.ErrorOccurredParsingView,
                                                                                           viewType.Name,
                                                                                           exception ) ), DispatcherPriority.Input );
                                      } );
                  }
               }
            }
         }
      }

      // Generic theme view for this view type: Themes/<theme>/Views/<ViewName>.xaml.
      var defaultPath1 = GetThemeViewPath( theme, viewType.Name );
      if ( File.Exists( defaultPath1 ) )
      {
         var loadThemeView = true;

         // A MusicNotificationView file that is byte-for-byte identical to either of the two
         // arrays in Resources is deleted and not loaded. The search then falls through to the
         // Default theme's view.
         if ( viewType.Name == "MusicNotificationView" )
         {
            var resultFile = File.ReadAllBytes( defaultPath1 );

            var patternTarget = Resources.MusicNotificationView;

            // A mismatch breaks out of the loop, and every index before the last continues, so
            // reaching the last index means every byte matched. With a 3-byte file equal to the
            // array, i = 0 and 1 continue and i = 2 deletes. An empty file against an empty array
            // never enters the loop and is kept.
            if ( resultFile.Length == patternTarget.Length )
            {
               for ( var i = 0; i < resultFile.Length; i++ )
               {
                  if ( resultFile[i] != patternTarget[i] )
                  {
                     break;
                  }

                  if ( i < resultFile.Length - 1 )
                  {
                     continue;
                  }

                  // Delete failures are swallowed, but finally still clears loadThemeView. A
                  // matching file is therefore never loaded, even when it could not be removed.
                  try
                  {
                     File.Delete( defaultPath1 );
                  }
                  catch
                  {
                  }
                  finally
                  {
                     loadThemeView = false;
                  }
               }
            }

            if ( loadThemeView )
            {
               // The second array is compared only when the first did not match.
               patternTarget = Resources.MusicNotificationView1;

               if ( resultFile.Length == patternTarget.Length )
               {
                  for ( var i = 0; i < resultFile.Length; i++ )
                  {
                     if ( resultFile[i] != patternTarget[i] )
                     {
                        break;
                     }

                     if ( i < resultFile.Length - 1 )
                     {
                        continue;
                     }

                     try
                     {
                        File.Delete( defaultPath1 );
                     }
                     catch
                     {
                     }
                     finally
                     {
                        loadThemeView = false;
                     }
                  }
               }
            }
         }

         // A file that passed the checks is parsed. Parse errors are reported like the
         // per-platform ones and fall through to the Default theme.
         if ( loadThemeView )
         {
            try
            {
               return LoadView( defaultPath1 );
            }
            catch ( Exception ex )
            {
               Threading.Queue( () =>
                                {
                                   Thread.Sleep( 2000 );
                                   Threading.Invoke( () =>
                                                     MessageBox.Show( String.Format( CultureInfo.CurrentCulture, Strings.ErrorOccurredParsingView,
                                                                                     viewType.Name,
                                                                                     ex ) ), DispatcherPriority.Input );
                                } );
            }
         }
      }

      // Default theme view. When it is missing, a view registered in the IoC container is used,
      // then a new instance of a concrete UIElement type, and otherwise a TextBlock naming the
      // type.
      defaultPath1 = GetThemeViewPath( "Default", viewType.Name );
      if ( !File.Exists( defaultPath1 ) )
      {
         // Only the first instance IoC returns is used, and only if it is a UIElement.
         // ViewLocator.InitializeComponent lets a compiled view run its own InitializeComponent
         // before it is returned.
         var ls = IoC.GetAllInstances( viewType )
                     ?.FirstOrDefault() as UIElement;
         if ( ls != null )
         {
            ViewLocator.InitializeComponent( ls );
            return ls;
         }

         // Activator needs a public parameterless constructor. Interfaces, abstract types and
         // non-UIElement types skip straight to the TextBlock.
         if ( !viewType.IsInterface && !viewType.IsAbstract && typeof (UIElement).IsAssignableFrom( viewType ) )
         {
            ls = (UIElement)Activator.CreateInstance( viewType );
            ViewLocator.InitializeComponent( ls );
            return ls;
         }

         return new TextBlock {Text = String.Format( CultureInfo.CurrentCulture, "Cannot create {0}.", viewType.FullName )};
      }

      // The Default theme file is loaded without a try, so its parse errors reach the caller.
      return LoadView( defaultPath1 );
   }

   /// <summary>
   /// Caliburn's view factory hook. It returns null while the application is exiting, before BigBox
   /// settings are available, or for a null type. Startup, shutdown and pause views skip theme
   /// selection. Every other view picks a theme, prepares it if it changed, and is built from theme
   /// files.
   /// </summary>
   private static UIElement GetOrCreateView( Type viewType )
   {
      if ( !App.Exiting && Root.DataManager?.GetGlobalBigBoxSettings() != null && viewType != null )
      {
         switch ( viewType.Name )
         {
            case "StartupView":
               return CreateStartupView();

            case "ShutdownView":
               return CreateShutdownView();

            case "PauseView":
               return CreatePauseView();

            default:
               // Theme precedence from lowest to highest: the global BigBox setting, then the
               // platform's BigBoxTheme when the active games view is filtered by Platform, then
               // Root.BigBoxThemeOverride. With a global Neon theme, a platform theme of Retro and
               // no override, the result is Retro. Any non-blank override beats both.
               var theme = Root.DataManager.GetGlobalBigBoxSettings().Theme;
               var selectedViewModel = App.MainViewModel.NonPopupActiveViewModel as GamesViewModelBase;
               var filterType = FilterType.None;
               if ( selectedViewModel != null )
               {
                  var platform = selectedViewModel.Platform;
                  filterType = selectedViewModel.FilterType;
                  if ( filterType == FilterType.Platform )
                  {
                     if ( !String.IsNullOrEmpty( platform?.BigBoxTheme ) )
                     {
                        theme = platform.BigBoxTheme;
                     }
                  }
               }

               if ( !String.IsNullOrWhiteSpace( Root.BigBoxThemeOverride ) )
               {
                  theme = Root.BigBoxThemeOverride;
               }

               // Preparation runs only when the resolved theme changes. Moving between a platform
               // with its own theme and one without reloads plugins and recopies XAML on each
               // switch. Root.CurrentBigBoxTheme is kept in step with the cached value.
               if ( theme != _currentTheme )
               {
                  Root.CurrentBigBoxTheme = theme;

                  _currentTheme = theme;

                  App.LoadThemePlugins( theme );
                  App.CopyThemeXaml( theme );
               }

               switch ( viewType.Name )
               {
                  // GameMarqueeView receives the selected platform for per-platform marquees.
                  // PlatformMarqueeView passes null and so uses only the generic marquee files.
                  case "GameMarqueeView":
                     return CreateMarqueeView( viewType, theme, selectedViewModel?.Platform );

                  case "PlatformMarqueeView":
                     return CreateMarqueeView( viewType, theme, null );

                  default:
                     // Platform-filtered games views get the per-platform search in
                     // CreatePlatformView. The byte checks below apply only to the other views.
                     if ( selectedViewModel != null && filterType == FilterType.Platform )
                     {
                        return CreatePlatformView( viewType, selectedViewModel, theme );
                     }

                     // Otherwise the theme's generic view file is tried, with the same
                     // byte-for-byte skip used in CreatePlatformView, here covering ErrorPopupView
                     // (three arrays), KeyboardView (two) and MusicNotificationView (two).
                     var viewPath = GetThemeViewPath( theme, viewType.Name );

                     if ( File.Exists( viewPath ) )
                     {
                        var loadThemeView = true;
                        if ( viewType.Name == "ErrorPopupView" )
                        {
                           var f0 = File.ReadAllBytes( viewPath );

                           var f1 = Resources.ErrorPopupView;
                           var f2 = Resources.ErrorPopupView1;
                           var f3 = Resources.ErrorPopupView2;

                           // Each later array is compared only while no earlier one matched. A
                           // match deletes the file, ignoring delete failures, and clears
                           // loadThemeView so the Default theme's view is used.
                           loadThemeView = true;

                           if ( f0.Length == f1.Length )
                           {
                              for ( var i = 0; i < f0.Length; i++ )
                              {
                                 if ( f0[i] != f1[i] )
                                 {
                                    break;
                                 }

                                 if ( i < f0.Length - 1 )
                                 {
                                    continue;
                                 }

                                 try
                                 {
                                    File.Delete( viewPath );
                                 }
                                 catch
                                 {
                                 }
                                 finally
                                 {
                                    loadThemeView = false;
                                 }
                              }
                           }

                           if ( loadThemeView )
                           {
                              if ( f0.Length == f2.Length )
                              {
                                 for ( var i = 0; i < f0.Length; i++ )
                                 {
                                    if ( f0[i] != f2[i] )
                                    {
                                       break;
                                    }

                                    if ( i < f0.Length - 1 )
                                    {
                                       continue;
                                    }

                                    try
                                    {
                                       File.Delete( viewPath );
                                    }
                                    catch
                                    {
                                    }
                                    finally
                                    {
                                       loadThemeView = false;
                                    }
                                 }
                              }
                           }

                           if ( loadThemeView )
                           {
                              if ( f0.Length == f3.Length )
                              {
                                 for ( var i = 0; i < f0.Length; i++ )
                                 {
                                    if ( f0[i] != f3[i] )
                                    {
                                       break;
                                    }

                                    if ( i < f0.Length - 1 )
                                    {
                                       continue;
                                    }

                                    try
                                    {
                                       File.Delete( viewPath );
                                    }
                                    catch
                                    {
                                    }
                                    finally
                                    {
                                       loadThemeView = false;
                                    }
                                 }
                              }
                           }
                        }
                        else if ( viewType.Name == "KeyboardView" )
                        {
                           // Same comparison for KeyboardView, against its two arrays in turn.
                           var f0 = File.ReadAllBytes( viewPath );

                           var f1 = Resources.KeyboardView;
                           var f2 = Resources.KeyboardView1;

                           loadThemeView = true;

                           if ( f0.Length == f1.Length )
                           {
                              for ( var i = 0; i < f0.Length; i++ )
                              {
                                 if ( f0[i] != f1[i] )
                                 {
                                    break;
                                 }

                                 if ( i < f0.Length - 1 )
                                 {
                                    continue;
                                 }

                                 try
                                 {
                                    File.Delete( viewPath );
                                 }
                                 catch
                                 {
                                 }
                                 finally
                                 {
                                    loadThemeView = false;
                                 }
                              }
                           }

                           if ( loadThemeView )
                           {
                              if ( f0.Length == f2.Length )
                              {
                                 for ( var i = 0; i < f0.Length; i++ )
                                 {
                                    if ( f0[i] != f2[i] )
                                    {
                                       break;
                                    }

                                    if ( i < f0.Length - 1 )
                                    {
                                       continue;
                                    }

                                    try
                                    {
                                       File.Delete( viewPath );
                                    }
                                    catch
                                    {
                                    }
                                    finally
                                    {
                                       loadThemeView = false;
                                    }
                                 }
                              }
                           }
                        }
                        else if ( viewType.Name == "MusicNotificationView" )
                        {
                           // Same comparison for MusicNotificationView, against the same two
                           // arrays that CreatePlatformView checks.
                           var f0 = File.ReadAllBytes( viewPath );

                           var f1 = Resources.MusicNotificationView;
                           var f2 = Resources.MusicNotificationView1;

                           loadThemeView = true;

                           if ( f0.Length == f1.Length )
                           {
                              for ( var i = 0; i < f0.Length; i++ )
                              {
                                 if ( f0[i] != f1[i] )
                                 {
                                    break;
                                 }

                                 if ( i < f0.Length - 1 )
                                 {
                                    continue;
                                 }

                                 try
                                 {
                                    File.Delete( viewPath );
                                 }
                                 catch
                                 {
                                 }
                                 finally
                                 {
                                    loadThemeView = false;
                                 }
                              }
                           }

                           if ( loadThemeView )
                           {
                              if ( f0.Length == f2.Length )
                              {
                                 for ( var i = 0; i < f0.Length; i++ )
                                 {
                                    if ( f0[i] != f2[i] )
                                    {
                                       break;
                                    }

                                    if ( i < f0.Length - 1 )
                                    {
                                       continue;
                                    }

                                    try
                                    {
                                       File.Delete( viewPath );
                                    }
                                    catch
                                    {
                                    }
                                    finally
                                    {
                                       loadThemeView = false;
                                    }
                                 }
                              }
                           }
                        }

                        // Only a file that passed the checks is parsed. A parse error is reported
                        // after two seconds, and the Default theme's view is tried next.
                        if ( loadThemeView )
                        {
                           try
                           {
                              return LoadView( viewPath );
                           }
                           catch ( Exception exception )
                           {
                              Threading.Queue( () =>
                                               {
                                                  Thread.Sleep( 2000 );
                                                  Threading.Invoke( () =>
                                                                    MessageBox.Show( String.Format(
                                                                                                   CultureInfo.CurrentCulture,
                                                                                                   Strings.ErrorOccurredParsingView,
                                                                                                   viewType.Name, exception ) ),
                                                                    DispatcherPriority.Input );
                                               } );
                           }
                        }
                     }

                     // Default theme fallback, identical to the end of CreatePlatformView: an IoC
                     // instance, then Activator for a concrete UIElement type, then a TextBlock.
                     // An existing Default file is parsed without a try.
                     viewPath = GetThemeViewPath( "Default", viewType.Name );
                     if ( !File.Exists( viewPath ) )
                     {
                        var viewItem = IoC.GetAllInstances( viewType )
                                          ?.FirstOrDefault() as UIElement;
                        if ( viewItem != null )
                        {
                           ViewLocator.InitializeComponent( viewItem );
                           return viewItem;
                        }

                        if ( !viewType.IsInterface && !viewType.IsAbstract && typeof (UIElement).IsAssignableFrom( viewType ) )
                        {
                           viewItem = (UIElement)Activator.CreateInstance( viewType );
                           ViewLocator.InitializeComponent( viewItem );
                           return viewItem;
                        }

                        return new TextBlock {Text = String.Format( CultureInfo.CurrentCulture, "Cannot create {0}.", viewType.FullName )};
                     }

                     return LoadView( viewPath );
               }
         }
      }

      // Reached only when the guard at the top fails.
      return null;
   }
   
   /// <summary>
   /// Builds &lt;root&gt;/Themes/&lt;theme&gt;/Views/&lt;viewName&gt;.xaml. Both arguments must be
   /// strings or the casts throw. Theme Default with view KeyboardView gives
   /// ...\Themes\Default\Views\KeyboardView.xaml.
   /// </summary>
   private static String GetThemeViewPath( Object theme, Object viewName )
   {
      return Path.Combine( NamingHelper.RootFolder, "Themes", (String)theme, "Views", String.Concat( (String)viewName, ".xaml" ) );
   }

   /// <summary>
   /// Reads a XAML file, substitutes the same root-folder, namespace and siteoforigin tokens as
   /// CreateMarqueeView plus VALTALOR_THEME_FOLDER, and parses the result into a UIElement. File,
   /// parse and cast errors propagate to the caller.
   /// </summary>
   private static UIElement LoadView( Object path )
   {
      var resultElement = File.ReadAllText( (String)path );
      resultElement = resultElement.Replace( "VALTALOR_ROOT_FOLDER", String.Concat( "file:///", NamingHelper.RootFolder.Replace( '\\', '/' ) ) );
      resultElement = resultElement.Replace( "Unbroken.ValtaLor.Wpf", "Unbroken.ValtaLor.Windows" );

      if ( !resultElement.Contains( "clr-namespace:COMMUNITY" ) )
      {
         resultElement = resultElement.Replace( "pack://siteoforigin:,,,",
                                                String.Concat( "file:///", NamingHelper.RootFolder.Replace( '\\', '/' ) ) );
      }

      // The theme folder search starts at the parent of the file's directory and climbs until the
      // current folder's parent is named Themes (any case) or the top of the path is reached. For
      // ...\Themes\Neon\Views\PlatformView\Arcade.xaml it starts at Views, moves to Neon and
      // stops. For ...\Themes\Neon\Views\X.xaml it starts at Neon and stops at once.
      var themeInfo = Directory.GetParent( Path.GetDirectoryName( (String)path )! );
      while ( themeInfo != null && themeInfo.Parent != null && !themeInfo.Parent.Name.Equals( "Themes", StringComparison.InvariantCultureIgnoreCase ) )
      {
         themeInfo = themeInfo.Parent;
      }

      // The folder becomes a file URL with forward slashes and goes through XmlEncode before
      // insertion, unlike the root-folder substitution. A null result leaves the token untouched.
      var themePath = themeInfo == null ? null : themeInfo.FullName;
      if ( !String.IsNullOrWhiteSpace( themePath ) )
      {
         resultElement = resultElement.Replace( "VALTALOR_THEME_FOLDER", String.Concat( "file:///", themePath.Replace( '\\', '/' ).XmlEncode() ) );
      }

      // Same write, flush and rewind sequence as in CreateMarqueeView. Disposing the StreamWriter
      // after Load returns also closes the MemoryStream.
      using ( var memoryStream = new MemoryStream() )
      {
         using ( TextWriter streamWriter = new StreamWriter( memoryStream ) )
         {
            streamWriter.Write( resultElement );
            streamWriter.Flush();
            memoryStream.Position = 0;

            return (UIElement)XamlReader.Load( memoryStream );
         }
      }
   }
}
