/*
 * Loads the current RetroArch netplay lobby list in a queued call and shows it in a grid, or shows
 * a message in its place while the message is non-blank. Controller input moves the selection
 * through the rows. Index -1 stands for the change-nickname button, which is highlighted when
 * selected. Enter or a double-click opens a join-or-spectate prompt. That prompt calls
 * LaunchNetplayGame, which asks for a nickname until it is valid, saves it and then starts the
 * game. AttachView must run first to find the grid and button by name, because the input handlers
 * use those fields.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Services;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels {
	public class RetroArchNetplayViewModel: ChildViewModelBase {
		#region Fields

		/// <summary>
		/// Found once in AttachView. OnUp and OnDown repaint its background to show whether it or a
		/// grid row is the current target.
		/// </summary>
		Button changeNicknameButton;
		DataGrid dataGrid;
		string errorMessage;
		string nickname;
		/// <summary>
		/// Created once in the constructor and refilled by CreateNetplayLobbies; the grid binds to
		/// it through Lobbies.
		/// </summary>
		readonly BindableCollection<RetroArchNetplayLobbyGameFields> lobbies;

		#endregion

		#region Properties

		public string ChangeNicknameLabel {
			get { return Strings.LabelChangeNicknameEllipsis; }
		}

		public string CoreLabel {
			get { return Strings.LabelCore; }
		}

		public string CreatedLabel {
			get { return Strings.LabelCreated; }
		}

		public double DataGridFontSize {
			// Scales with the screen, so a 1080-pixel-high screen gives about 33.2.
			get { return WpfTools.ScreenHeight/32.5; }
		}

		public double DataGridHeaderFontSize {
			get { return WpfTools.ScreenHeight/32.5; }
		}

		public Visibility DataGridVisibility {
			// Always the opposite of ErrorVisibility, so exactly one of the grid and the message
			// is shown.
			get { return string.IsNullOrWhiteSpace(ErrorMessage) ? Visibility.Visible : Visibility.Collapsed; }
		}

		public string ErrorMessage {
			get => errorMessage;
			// A non-blank message clears the grid selection to -1, so a later Enter opens the
			// nickname keyboard instead of a lobby prompt.
			set {
				errorMessage = value;
				if (!string.IsNullOrWhiteSpace(errorMessage) && dataGrid != null)
					Threading.Invoke(() => dataGrid.SelectedIndex = -1);
				// Both visibility properties are computed from ErrorMessage, so each must be
				// notified along with it.
				NotifyOfPropertyChange(() => ErrorMessage);
				NotifyOfPropertyChange(() => ErrorVisibility);
				NotifyOfPropertyChange(() => DataGridVisibility);
			}
		}

		public Visibility ErrorVisibility {
			get { return string.IsNullOrWhiteSpace(ErrorMessage) ? Visibility.Collapsed : Visibility.Visible; }
		}

		public string GameLabel {
			get { return Strings.LabelGame; }
		}

		public BindableCollection<RetroArchNetplayLobbyGameFields> Lobbies {
			get { return lobbies; }
		}

		public string Nickname {
			get => nickname;
			set {
				nickname = value;
				NotifyOfPropertyChange(() => Nickname);
			}
		}

		public string NicknameLabel {
			get { return Strings.LabelNickname; }
		}

		public string OsLabel {
			get { return Strings.LabelOs; }
		}

		public string PublicLabel {
			get { return Strings.LabelPublic; }
		}

		public string RefreshLabel {
			get { return Strings.LabelRefresh; }
		}

		public string RetroArchNetplayDescriptionLabel {
			get { return Strings.LabelRetroArchNetplayDescription; }
		}

		public string ScrollLeftRightLabel {
			get { return Strings.LabelScrollLeftRight; }
		}

		public string RetroArchVersionLabel {
			get { return Strings.LabelRetroArch; }
		}

		public string YourNicknameLabel {
			get { return Strings.LabelYourNickname; }
		}

		public string PopupTitle {
			get { return Strings.LabelLobbyBrowser; }
		}

		#endregion

		#region Constructors

		public RetroArchNetplayViewModel(string nickname=null) {
			// A trimmed nickname passed in takes priority; a blank or null argument falls back to
			// the last saved nickname.
			Nickname = !string.IsNullOrWhiteSpace(nickname) ? nickname.Trim() : Root.DataManager.Settings.RetroArchNetplayLastNickname;
			lobbies = new BindableCollection<RetroArchNetplayLobbyGameFields>();
			// The loading message hides the grid until CreateNetplayLobbies, queued here so the
			// constructor returns at once, replaces or clears it.
			ErrorMessage = Strings.LabelLoadingData;
			Lobbies.Clear();
			Threading.PriorityQueue(CreateNetplayLobbies);
		}

		#endregion

		#region Methods

		/// <summary>
		/// The grid and button lookups run only while the fields are null, so attaching again does
		/// not subscribe the double-click handler twice.
		/// </summary>
		public override void AttachView(object view, object context = null) {
			base.AttachView(view, context);
			if (view is Control control)
				control.Loaded += FocusDataGrid;
			if (view is DependencyObject d) {
				if (dataGrid == null) {
					if (LogicalTreeHelper.FindLogicalNode(d, "LobbyGrid") is DataGrid lobbyGrid) {
						dataGrid = lobbyGrid;
						dataGrid.PreviewMouseDoubleClick += PromptForLobbyGame;
					}
				}
				if (changeNicknameButton == null) {
					if (LogicalTreeHelper.FindLogicalNode(d, "ChangeNickname") is Button button)
						changeNicknameButton = button;
				}
			}
			dataGrid?.Focus();
		}

		/// <summary>
		/// The typed text is not stored here; it goes to OpenNetplayBrowser when the keyboard popup
		/// finishes.
		/// </summary>
		public void ChangeNickname() {
			var vm = new KeyboardViewModel(Nickname);
			vm.Done += (o, args) => RetroArchNetplayMenuAction.OpenNetplayBrowser(vm.Text);
			App.MainViewModel.ShowPopup(vm);
		}

		/// <summary>
		/// A blank nickname, or one with a space left after trimming, shows the keyboard, and its
		/// Done handler calls this method again with the typed text. This repeats until the
		/// nickname is valid: " Bob " passes as "Bob", while "Bob Smith" prompts again.
		/// </summary>
		static void LaunchNetplayGame(object nickname, bool spectate, object lobbyGame) {
			// With no selected row, lobbyGame is null and nothing happens.
			if (lobbyGame is RetroArchNetplayLobbyGameFields fields) {
				if (!string.IsNullOrWhiteSpace((string)nickname)) {
					if (((string)nickname).Trim().Contains(" ")) {
						var vm = new KeyboardViewModel((string)nickname, Strings.MessagePleaseEnterNicknameFirst);
						vm.Done += (o, args) => LaunchNetplayGame((o as KeyboardViewModel)?.Text, spectate, fields);
						App.MainViewModel.ShowPopup(vm);
					}
					else {
						// The nickname is saved before joining, so the constructor can prefill it
						// next time.
						Root.DataManager.Settings.RetroArchNetplayLastNickname = ((string) nickname).Trim();
						Root.DataManager.Save(false);
						// On success the popup is hidden before the game starts. On failure an
						// error popup is shown, and closing it reopens the browser with no
						// nickname argument.
						RetroArchNetplay.JoinOrSpectateLobbyGame((string) nickname, fields, spectate, (g, a, e, c) => {
							App.MainViewModel.HidePopup();
							App.MainViewModel.PlayGame(g, a, e, c);
						}, error => {
							App.MainViewModel.ShowPopup(new ErrorPopupViewModel(Strings.LabelError, error, true, 
								onPopupClosed: () => RetroArchNetplayMenuAction.OpenNetplayBrowser(null)));
						});
					}
				}
				else {
					var vm = new KeyboardViewModel((string)nickname, Strings.MessagePleaseEnterNicknameFirst);
					vm.Done += (o, args) => LaunchNetplayGame((o as KeyboardViewModel)?.Text, spectate, fields);
					App.MainViewModel.ShowPopup(vm);
				}
			}
		}

		void FocusDataGrid(object sender, RoutedEventArgs args) {
			dataGrid?.Focus();
		}

		/// <summary>
		/// Ignored while a message is shown. From index -1 this moves to row 0 and clears the
		/// button highlight. At the last row it returns false, so the caller can handle the key.
		/// </summary>
		public override bool OnDown(bool held, bool onlyDownPressed) {
			var handled = false;
			Threading.Invoke(() => {
				if (ErrorVisibility == Visibility.Visible)
					return;
				if (dataGrid.SelectedIndex < Lobbies.Count - 1) {
					changeNicknameButton.Background = new SolidColorBrush(Colors.Transparent);
					dataGrid.SelectedIndex++;
					dataGrid.ScrollIntoView(dataGrid.SelectedItem);
					dataGrid.Focus();
					handled = true;
				}
			});
			return handled;
		}

		public override bool OnEnter() {
			var handled = false;
			Threading.Invoke(() => {
				// Index -1 means the change-nickname button is selected.
				if (dataGrid.SelectedIndex < 0) {
					ChangeNickname();
					handled = true;
					return;
				}
				// Both choices read the selected item when picked, not when the prompt opens.
				App.MainViewModel.ShowPopup(new ConfirmPopupViewModel(null, Strings.MessageWouldYouLikeToJoinOrSpectate,
					() => LaunchNetplayGame(Nickname, false, dataGrid?.SelectedItem as RetroArchNetplayLobbyGameFields),
					false, () => LaunchNetplayGame(Nickname, true, dataGrid?.SelectedItem as RetroArchNetplayLobbyGameFields),
					Strings.LabelJoinGame, Strings.LabelSpectateGame, 0.75, 0.45));
				handled = true;
			});
			return handled;
		}

		public override bool OnEscape(bool held) {
			// Returns false unless this view model is the popup on display, leaving Escape to the
			// caller.
			if (App.MainViewModel.PopupViewModel != this)
				return false;
			App.MainViewModel.HidePopup();
			return true;
		}

		public override bool OnLeft(bool held, bool onlyLeftPressed) {
			Threading.Invoke(() => {
				if ((dataGrid?.SelectedIndex ?? -1) == -1)
					return;
				// Scrolls the first ScrollViewer inside the grid by one line. Returning false lets
				// the key pass on as well.
				FindVisualChildren<ScrollViewer>(dataGrid).FirstOrDefault()?.LineLeft();
			});
			return false;
		}

		/// <summary>
		/// Page keys are left unhandled.
		/// </summary>
		public override bool OnPageDown() {
			return false;
		}

		public override bool OnPageUp() {
			return false;
		}

		public override bool OnRight(bool held, bool onlyRightPressed) {
			Threading.Invoke(() => {
				if ((dataGrid?.SelectedIndex ?? -1) == -1)
					return;
				FindVisualChildren<ScrollViewer>(dataGrid).FirstOrDefault()?.LineRight();
			});
			return false;
		}

		/// <summary>
		/// From row 0 this moves to -1 and highlights the button. At -1 nothing changes and the
		/// method returns false.
		/// </summary>
		public override bool OnUp(bool held, bool onlyUpPressed) {
			var handled = false;
			Threading.Invoke(() => {
				if (dataGrid.SelectedIndex >= 0) {
					if (dataGrid.SelectedIndex > 0) {
						changeNicknameButton.Background = new SolidColorBrush(Colors.Transparent);
						dataGrid.SelectedIndex--;
						dataGrid.ScrollIntoView(dataGrid.SelectedItem);
						dataGrid.Focus();
						handled = true;
					}
					else {
						dataGrid.SelectedIndex = -1;
						changeNicknameButton.Background = new SolidColorBrush(Color.FromArgb(255, 51, 153, 255));
						handled = true;
					}
				}
			});
			return handled;
		}

		/// <summary>
		/// If the fetch throws, its message is shown and the collection is left unchanged. On
		/// success the rows are replaced, the message is cleared, and the first row is selected
		/// only when the grid is already attached.
		/// </summary>
		void CreateNetplayLobbies() {
			RetroArchNetplayLobbyGame[] lobbies;
			try {
				lobbies = RetroArchNetplay.GetCurrentLobbyGames();
			}
			catch (Exception ex) {
				ErrorMessage = string.Format(CultureInfo.CurrentCulture, 
					Strings.ErrorCouldNotRetrieveRetroArchLobbyGames, ex.Message);
				return;
			}
			Lobbies.Clear();
			// Only the fields of each lobby game are kept, since they are what the grid and
			// LaunchNetplayGame use.
			Lobbies.AddRange(lobbies.Select(g => g.fields));
			ErrorMessage = null;
			if (dataGrid != null && Lobbies.Count > 0) {
				Threading.Invoke(() => {
					dataGrid.SelectedIndex = 0;
					dataGrid.Focus();
				});
			}
		}

		/// <summary>
		/// Uses the row selected when the choice is made; with no selection LaunchNetplayGame does
		/// nothing.
		/// </summary>
		void PromptForLobbyGame(object sender, MouseButtonEventArgs args) {
			App.MainViewModel.ShowPopup(new ConfirmPopupViewModel(null, 
				Strings.MessageWouldYouLikeToJoinOrSpectate,
				() => LaunchNetplayGame(Nickname, false, dataGrid?.SelectedItem as RetroArchNetplayLobbyGameFields),
				false, () => LaunchNetplayGame(Nickname, true, dataGrid?.SelectedItem as RetroArchNetplayLobbyGameFields),
				Strings.LabelJoinGame, Strings.LabelSpectateGame, 0.75, 0.45));
		}
		
		#endregion
	}
}
