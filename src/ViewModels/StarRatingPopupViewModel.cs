/*
 * Runs a popup that lets the user change a game's star rating in half-star steps with left and
 * right input. It starts from the user's own rating, or from the community rating if the user has
 * none. SetStarRating turns Value into a width for the filled stars: it measures the star element
 * that Remeasure finds once the view is attached, and it refreshes the tooltip text. Enter saves
 * the value through a background reload and save, and can also upload it. Escape skips saving.
 * Both keys hide the popup, pass the current value to the callback and dispose.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Cloud;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class StarRatingPopupViewModel : ChildViewModelBase
    {
        private readonly Game m_Game;
        private readonly Action<float> m_UpdateAction;

        private bool m_IsDisposed;
        /// <summary>
        /// True while Value shows the community rating because the user has no rating yet. Any left
        /// or right step clears it. While it is set, WriteToGameFromBackground writes nothing.
        /// </summary>
        private bool m_IsCommunityScore;
        private float m_Value;
        private FrameworkElement m_StarElement;

        public string CommunityStarRatingLabel
        {
            get { return Strings.LabelCommunityStarRatingColon; }
        }

        public float CommunityStarRatingValue
        {
            get { return m_Game?.CommunityStarRating ?? 0f; }
        }

        public string CommunityStarRatingValueString
        {
            get
            {
                var value = CommunityStarRatingValue;
                // Values below 0.01 count as no rating, so 0.004 shows ValueNone instead of "0".
                if (value >= 0.01)
                    return value.ToString("0.##");

                return Strings.ValueNone;
            }
        }

        public string CommunityStarRatingVotesLabel
        {
            get { return Strings.LabelTotalCommunityStarRatingVotesColon; }
        }

        public double FontSize { get; private set; }

        public double StarFontSize { get; private set; }

        public int TotalCommunityVotes
        {
            get { return m_Game?.CommunityStarRatingTotalVotes ?? 0; }
        }

        public float Value
        {
            get { return m_Value; }
            set 
            {
                m_Value = value;
                NotifyOfPropertyChange(() => Value);
            }
        }

        public string YourStarRatingLabel
        {
            get { return Strings.LabelYourStarRatingColon; }
        }

        public StarRatingPopupViewModel(Game game, Action<float> updateAction)
        {
            m_Game = game;
            m_UpdateAction = updateAction;

            // A rating at or below 0.01 counts as unset. For example, StarRatingFloat 0 with a
            // community rating of 3.7 starts the popup at 3.7 with the community flag set.
            if (game.StarRatingFloat <= 0.01)
            {
                Value = game.CommunityStarRating;
                m_IsCommunityScore = true;
            }
            else
                Value = game.StarRatingFloat;

            SetStarRating();
        }

        public string RatingDetails
        {
            get
            {
                string yourRatingString, communityRatingString, votesString;

                // While the community score is shown, "your rating" is read from the game, not
                // from m_Value, so the tooltip doesn't show the community value as the user's own.
                if (m_IsCommunityScore)
                    yourRatingString = m_Game?.StarRatingFloat > 0.01 ? m_Game?.StarRatingFloat.ToString("0.##") : Strings.ValueNone;
                else
                    yourRatingString = m_Value <= 0.01 ? Strings.ValueNone : m_Value.ToString("0.##");

                communityRatingString = m_Game?.CommunityStarRating > 0.01 ? m_Game?.CommunityStarRating.ToString("0.##") : Strings.ValueNone;
                votesString = (m_Game?.CommunityStarRatingTotalVotes ?? 0).ToString();

                return String.Format(Strings.LabelStarRatingToolTip,
                    yourRatingString, communityRatingString, votesString);
            }
        }

        public double StarRatingWidth { get; set; }

        public void SetStarRating()
        {
            // For example, Value 3.5 gives a ratio of 0.7, so a star element 200 wide gives a
            // width of 140. Before Remeasure has found the element, the width is 0.
            var ratio = Value / 5f;
            Threading.Invoke(() => StarRatingWidth = (m_StarElement?.ActualWidth ?? 0d) * ratio, DispatcherPriority.Input);
            NotifyOfPropertyChange(() => StarRatingWidth);
            NotifyOfPropertyChange(() => RatingDetails);
        }

        public override bool OnEscape(bool held)
        {
            App.MainViewModel.HidePopup();
            // Only the callback receives the value here; WriteToGame is not called, so nothing is
            // saved by Escape.
            m_UpdateAction?.Invoke(m_Value);
            Dispose();
            return true;
        }

        public override bool OnEnter()
        {
            // Saving is queued before Dispose. The background method still reads m_Game and
            // m_Value, and Dispose does not clear either of them.
            WriteToGame();
            App.MainViewModel.HidePopup();
            m_UpdateAction?.Invoke(m_Value);
            Dispose();
            return true;
        }

        public override bool OnUp(bool held, bool onlyUpPressed)
            => false;

        public override bool OnDown(bool held, bool onlyDownPressed)
            => false;


        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            // Steps down to the next half-star mark strictly below the current value, so 3.7
            // becomes 3.5 and 3.5 becomes 3. At zero it returns false and leaves the input
            // unhandled.
            if (m_Value <= 0.01)
                return false;

            if (m_Value > 4.5f)
                Value = 4.5f;
            else if (m_Value > 4f)
                Value = 4f;
            else if (m_Value > 3.5f)
                Value = 3.5f;
            else if (m_Value > 3f)
                Value = 3f;
            else if (m_Value > 2.5f)
                Value = 2.5f;
            else if (m_Value > 2f)
                Value = 2f;
            else if (m_Value > 1.5f)
                Value = 1.5f;
            else if (m_Value > 1f)
                Value = 1f;
            else if (m_Value > 0.5f)
                Value = 0.5f;
            else
                Value = 0f;

            m_IsCommunityScore = false;
            SetStarRating();
            return true;
        }

        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            // Steps up to the next half-star mark strictly above the current value, so 3.2 becomes
            // 3.5 and 3.7 or 3.5 becomes 4. At 5 it returns false.
            if (m_Value >= 4.99)
                return false;

            if (m_Value >= 4.5f)
                Value = 5f;
            else if (m_Value >= 4f)
                Value = 4.5f;
            else if (m_Value >= 3.5f)
                Value = 4f;
            else if (m_Value >= 3f)
                Value = 3.5f;
            else if (m_Value >= 2.5f)
                Value = 3f;
            else if (m_Value >= 2f)
                Value = 2.5f;
            else if (m_Value >= 1.5f)
                Value = 2f;
            else if (m_Value >= 1f)
                Value = 1.5f;
            else if (m_Value >= 0.5f)
                Value = 1f;
            else
                Value = 0.5f;

            m_IsCommunityScore = false;
            SetStarRating();
            return true;
        }

        public override bool OnPageDown()
            => false;

        public override bool OnPageUp()
            => false;

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            Remeasure();
        }

        public override void Remeasure()
        {
            var view = View as UserControl;
            // Nothing is measured until the view's content is a FrameworkElement.
            if (!(view?.Content is FrameworkElement parent))
                return;

            var height = WpfTools.ScreenHeight;
            // Font sizes are fractions of the screen height; a height of 1080 gives 27 and 144.
            FontSize = height / 40;
            StarFontSize = height / 7.5;

            NotifyOfPropertyChange(() => FontSize);
            NotifyOfPropertyChange(() => StarFontSize);

            // The star element is looked up, and its handler attached, only once. Its SizeChanged
            // event recomputes the width after layout, when ActualWidth holds the real size.
            if (m_StarElement == null)
            {
                m_StarElement = parent.FindName("StarRatingFaded") as FrameworkElement;
                if (m_StarElement != null)
                    m_StarElement.SizeChanged += m_StarElement_SizeChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Enter and Escape both call Dispose, so this guard turns any later call into a no-op.
            if (m_IsDisposed || !disposing)
                return;

            m_IsDisposed = true;

            base.Dispose(disposing);

            m_StarElement = null;

            var view = View as DependencyObject;
            if (view != null)
            {
                // Each Image in the visual tree has its Source cleared before the View reference
                // is dropped and garbage collection runs.
                foreach (var image in FindVisualChildren<Image>(view))
                    image.Source = (ImageSource) null;
            }

            View = null;
            GarbageCollection.Process();
        }

        private void WriteToGame()
        {
            // WriteToGameFromBackground is handed over as the callback that runs during the
            // background reload and save.
            Root.DataManager.BackgroundReloadSave(WriteToGameFromBackground);
        }

        private void m_StarElement_SizeChanged(object sender, SizeChangedEventArgs e)
            => SetStarRating();

        private void WriteToGameFromBackground()
        {
            // The game is looked up again by Id in the reloaded data instead of using m_Game. If
            // the Id is missing or the community flag is still set, nothing is written. The upload
            // happens only when the game has a ValtaLorDbId and uploading star ratings is enabled
            // in settings.
            if (m_IsCommunityScore || !Root.DataManager.Games.TryGetValue(m_Game.Id, out var game))
                return;

            game.StarRatingFloat = m_Value;
            if (game.ValtaLorDbId != null && Root.DataManager.Settings.UploadStarRatings)
                GamesDatabase.SetStarRating(Root.DataManager.Settings.CloudAuthenticationToken, Root.DataManager.Settings.Id.ToString(), game.ValtaLorDbId.Value, m_Value);
        }
    }
}
