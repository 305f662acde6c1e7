/*
 * Drives an on-screen keyboard that edits a single line of text with a game pad, arrow keys or the
 * mouse. Directional input moves a selection between keys, identified by tag strings, through four
 * hand-written neighbour tables, and Enter or a mouse press on a key runs that key's action
 * through PressKey. Character keys insert into Text at the TextBox caret, and editing keys move
 * the caret, delete, toggle Shift or close the popup. The selected key, the shift state, the
 * TextBox found in AttachView and the untouched starting text are shared by every handler, so
 * AttachView and the view's Loaded event must run before keys do anything. Edits write Text and
 * raise change notifications by hand, and TextChanged copies the box's text back into Text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// View model for the keyboard popup; its public Key*Text properties give the labels for the
    /// current shift state, and the On* overrides take directional and button input from the base
    /// class.
    /// </summary>
    public class KeyboardViewModel : ChildViewModelBase
    {
        /// <summary>
        /// Text passed in when the keyboard opened; while Text still equals it, the first insert
        /// replaces it whole and the first Delete or Backspace clears it.
        /// </summary>
        private readonly string _InitialText;
        /// <summary>
        /// One-shot shift: cleared by PressKey after the next key unless ShiftLock is also set.
        /// </summary>
        private bool m_Shift;
        /// <summary>
        /// Set only after Shift is pressed a second time while already shifted; while true the
        /// automatic release in PressKey is skipped.
        /// </summary>
        private bool m_ShiftLock;
        /// <summary>
        /// Set the first time OnTextChanged selects the starting text and never cleared in this
        /// class, so that select-all happens at most once.
        /// </summary>
        private bool m_Remeasuring;
        /// <summary>
        /// Button that last became checked; assigned in OnViewLoaded and OnKeyChecked and cleared
        /// by SetSelectedKey(null).
        /// </summary>
        private RadioButton _FirstFocusedButton;
        /// <summary>
        /// Tag string of the selected key; every navigation table and Enter read it, and it is
        /// updated by OnKeyChecked rather than by the navigation methods themselves.
        /// </summary>
        private string m_LastButton;
        /// <summary>
        /// Box named "TextBox" in the view; null until AttachView finds it, and most editing
        /// methods do nothing while it is null.
        /// </summary>
        private TextBox _TextBox;
        /// <summary>
        /// Layout values computed from screen height in Remeasure and exposed read-only to the
        /// view.
        /// </summary>
        private double _FontSize;
        private Thickness _KeyMargin;
        private Thickness _RootMargin;
        private Thickness _TextMargin;
        private Thickness _TextPadding;
        /// <summary>
        /// Title and its visibility are fixed in the constructor; the title is collapsed when it is
        /// null or whitespace.
        /// </summary>
        private readonly string _PopupTitle;
        private readonly Visibility _TitleVisibility;

        /// <summary>
        /// Setter is private and raises nothing; Remeasure sends the notification after setting all
        /// sizes.
        /// </summary>
        public double FontSize
        {
            get => _FontSize;
            private set => _FontSize = value;
        }

        public Thickness KeyMargin
        {
            get => _KeyMargin;
            private set => _KeyMargin = value;
        }

        public Thickness RootMargin
        {
            get => _RootMargin;
            private set => _RootMargin = value;
        }

        /// <summary>
        /// Selected key is the tag of the last checked key button, or null before the view has
        /// loaded.
        /// </summary>
        private string GetSelectedKey()
        {
            return m_LastButton;
        }

        /// <summary>
        /// Selects a key by checking the first RadioButton in the view whose Tag text equals key;
        /// m_LastButton is not written here but by OnKeyChecked when the Checked event fires.
        /// Passing null forgets the selection instead.
        /// </summary>
        private void SetSelectedKey(string key)
        {
            if (key != null)
            {
                // Without a view there are no buttons to check, so a non-null key is then ignored.
                if (View is DependencyObject dp)
                {
                    // The search and check run through Threading.Invoke at Input dispatcher
                    // priority rather than directly.
                    Threading.Invoke(() =>
                    {
                        foreach (var button in FindVisualChildren<RadioButton>(dp))
                        {
                            // Only the first match is checked; radio buttons sharing a group name
                            // uncheck the previous one themselves.
                            if (button?.Tag?.ToString() != key) continue;
                            button.IsChecked = true;
                            break;
                        }
                    }, DispatcherPriority.Input);
                }
            }
            else
            {
                // Null clears both the remembered button and the selected tag, so GetSelectedKey
                // returns null and every navigation switch falls to its default.
                _FirstFocusedButton = null;
                m_LastButton = null;
            }
        }

        /// <summary>
        /// Raises its own change event; the key labels that depend on it are refreshed separately
        /// by NotifyKeyTextsChanged.
        /// </summary>
        public bool Shifted
        {
            get => m_Shift;
            set
            {
                m_Shift = value;
                NotifyOfPropertyChange(() => Shifted);
            }
        }

        /// <summary>
        /// Raises its own change event only; KeyShiftText reads it, so callers notify that label as
        /// well.
        /// </summary>
        public bool ShiftLock
        {
            get => m_ShiftLock;
            set
            {
                m_ShiftLock = value;
                NotifyOfPropertyChange(() => ShiftLock);
            }
        }

        public Thickness TextMargin
        {
            get => _TextMargin;
            private set => _TextMargin = value;
        }

        public Thickness TextPadding
        {
            get => _TextPadding;
            private set => _TextPadding = value;
        }

        public string PopupTitle => _PopupTitle;

        public Visibility TitleVisibility => _TitleVisibility;

        /// <summary>
        /// Raised by Finish after the popup is hidden; Escape closes the popup without raising it.
        /// </summary>
        public event EventHandler Done;

        /// <summary>
        /// Runs the parameterless constructor first, so TypingEnabled is set before the text is
        /// stored.
        /// </summary>
        public KeyboardViewModel(string text, string popupTitle = null)
            : this()
        {
            // Text and the starting text hold the same value, which marks the text as untouched
            // for InsertText, DeleteCharacter and Backspace.
            Text = _InitialText = text;
            _PopupTitle = popupTitle;
            // Example: popupTitle "   " gives Collapsed, "Name" gives Visible.
            _TitleVisibility = string.IsNullOrWhiteSpace(popupTitle) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Turns typing on in the main view model as soon as the keyboard is created; Finish and
        /// Escape turn it off again.
        /// </summary>
        public KeyboardViewModel()
        {
            App.MainViewModel.TypingEnabled = true;
        }

        /// <summary>
        /// Each shifted label matches the shiftedText argument that PressKey passes to InsertText
        /// for the same key, so what is shown is what is typed.
        /// </summary>
        public string Key1Text => Shifted ? "!" : "1";

        public string Key2Text => Shifted ? "@" : "2";

        public string Key3Text => Shifted ? "#" : "3";

        public string Key4Text => Shifted ? "$" : "4";

        public string Key5Text => Shifted ? "%" : "5";

        public string Key6Text => Shifted ? "^" : "6";

        public string Key7Text => Shifted ? "&" : "7";

        public string Key8Text => Shifted ? "*" : "8";

        public string Key9Text => Shifted ? "(" : "9";

        public string Key0Text => Shifted ? ")" : "0";

        public string KeyQText => Shifted ? "Q" : "q";

        public string KeyWText => Shifted ? "W" : "w";

        public string KeyEText => Shifted ? "E" : "e";

        public string KeyRText => Shifted ? "R" : "r";

        public string KeyTText => Shifted ? "T" : "t";

        public string KeyYText => Shifted ? "Y" : "y";

        public string KeyUText => Shifted ? "U" : "u";

        public string KeyIText => Shifted ? "I" : "i";

        public string KeyOText => Shifted ? "O" : "o";

        public string KeyPText => Shifted ? "P" : "p";

        public string KeyAText => Shifted ? "A" : "a";

        public string KeySText => Shifted ? "S" : "s";

        public string KeyDText => Shifted ? "D" : "d";

        public string KeyFText => Shifted ? "F" : "f";

        public string KeyGText => Shifted ? "G" : "g";

        public string KeyHText => Shifted ? "H" : "h";

        public string KeyJText => Shifted ? "J" : "j";

        public string KeyKText => Shifted ? "K" : "k";

        public string KeyLText => Shifted ? "L" : "l";

        public string KeyDashText => Shifted ? "_" : "-";

        public string KeyZText => Shifted ? "Z" : "z";

        public string KeyXText => Shifted ? "X" : "x";

        public string KeyCText => Shifted ? "C" : "c";

        public string KeyVText => Shifted ? "V" : "v";

        public string KeyBText => Shifted ? "B" : "b";

        public string KeyNText => Shifted ? "N" : "n";

        public string KeyMText => Shifted ? "M" : "m";

        public string KeyPeriodText => Shifted ? ">" : ".";

        /// <summary>
        /// ShiftLock is tested first because a locked shift also has Shifted true; the three labels
        /// are lock, one-shot and off.
        /// </summary>
        public string KeyShiftText
        {
            get
            {
                if (ShiftLock)
                {
                    return "Shift (Lock)";
                }
                else if (Shifted)
                {
                    return "Shift (On)";
                }
                else
                {
                    return "Shift";
                }
            }
        }

        /// <summary>
        /// Labels for space, editing, caret and Done keys are constant and do not change with
        /// Shift.
        /// </summary>
        public string KeySpaceText => " ";

        public string KeyDeleteText => "Del";

        public string KeyBackspaceText => "Backspace";

        public string KeyLeftText => "◄";

        public string KeyRightText => "►";

        public string KeyDoneText => "Done";

        /// <summary>
        /// Punctuation keys follow the same shifted and unshifted pairs as the US layout.
        /// </summary>
        public string KeyCommaText => Shifted ? "<" : ",";

        public string KeySlashText => Shifted ? "?" : "/";

        public string KeyEqualsText => Shifted ? "+" : "=";

        public string KeyColonText => Shifted ? ":" : ";";

        public string KeyQuotesText => Shifted ? "\"" : "'";

        public string KeyLeftBraceText => Shifted ? "{" : "[";

        public string KeyRightBraceText => Shifted ? "}" : "]";

        public string KeyBacktickText => Shifted ? "~" : "`";

        public string KeyBackslashText => Shifted ? "|" : "\\";

        /// <summary>
        /// Plain auto-property with no notification of its own; each edit calls
        /// NotifyOfPropertyChange for Text after assigning it.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Wires the view once it is attached: a one-shot Loaded handler for the key buttons, then
        /// the text box handlers and initial focus.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            // Removing before adding keeps a single subscription if the view is attached again.
            if (View is FrameworkElement ve)
            {
                ve.Loaded -= OnViewLoaded;
                ve.Loaded += OnViewLoaded;
            }

            // Looks the box up by its XAML name; without it the text box handlers are skipped,
            // though the Loaded handler for the keys is already wired.
            _TextBox = (View as FrameworkElement)?.FindName("TextBox") as TextBox;

            // Each later editing method also checks _TextBox for null, so a view without a box
            // simply ignores edits.
            if (_TextBox == null) return;

            // Losing keyboard focus and the view loading both send focus straight back to the box,
            // so the caret stays visible and physical typing reaches it.
            _TextBox.LostKeyboardFocus -= OnFocusTextBox;
            _TextBox.LostKeyboardFocus += OnFocusTextBox;
            ((UserControl)View).Loaded -= OnFocusTextBox;
            ((UserControl)View).Loaded += OnFocusTextBox;
            _TextBox.TextChanged -= OnTextChanged;
            _TextBox.TextChanged += OnTextChanged;
            // Focus is asked for now as well as on Loaded, since the view may not be loaded yet
            // when this runs.
            _TextBox.Focus();
        }

        /// <summary>
        /// Runs once per Loaded: finds every key button, selects the Done key first and wires check
        /// and mouse handlers so the selected tag tracks the checked button.
        /// </summary>
        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement dp)) return;

            // Unsubscribes itself so later Loaded events do not rescan or re-select Done.
            dp.Loaded -= OnViewLoaded;

            foreach (var b in FindVisualChildren<RadioButton>(dp))
            {
                // Only buttons in the "Keys" group with a tag take part; other radio buttons are
                // skipped.
                if (b.GroupName != "Keys") continue;
                if (b.Tag == null) continue;

                // Done is the starting selection, and only the first Done button found is used.
                if (_FirstFocusedButton == null && b.Tag.ToString() == "Done")
                {
                    _FirstFocusedButton = b;
                    // Set directly because OnKeyChecked is not yet attached to this button when it
                    // is checked in the next line.
                    m_LastButton = b.Tag?.ToString();
                    b.IsChecked = true;
                }
                // Handlers are removed before being added so a button is never wired twice.
                b.Checked -= OnKeyChecked;
                b.Checked += OnKeyChecked;
                // Preview mouse-down is used so the key acts as soon as the button is pressed.
                b.PreviewMouseLeftButtonDown -= OnKeyMouseDown;
                b.PreviewMouseLeftButtonDown += OnKeyMouseDown;
            }
        }

        /// <summary>
        /// Escape acts as Backspace while there is text left of the caret; otherwise it turns
        /// typing off and hides the popup without raising Done. It always reports the input as
        /// handled.
        /// </summary>
        public override bool OnEscape(bool held)
        {
            // Example: Text "abc" with caret 0 closes the popup, with caret 2 it becomes "ac".
            if (Text?.Length > 0 && _TextBox.CaretIndex > 0)
            {
                Backspace();
            }
            else
            {
                // Same two steps as Finish, but Done is not raised, so listeners only learn of a
                // confirmed entry.
                App.MainViewModel.TypingEnabled = false;
                App.MainViewModel.HidePopup();
            }

            return true;
        }

        /// <summary>
        /// Runs one key action for the given tag, or for the selected key when the tag is null,
        /// then releases a one-shot shift. Unknown tags do nothing except that release, and the
        /// result is always true.
        /// </summary>
        private bool PressKey(string key = null)
        {
            // A null key here also covers a mouse press on a button without a tag, which then acts
            // on the selected key.
            switch (key ?? GetSelectedKey())
            {
                case " ":
                    InsertText(" ", " ");
                    break;
                case "'":
                    InsertText("\"", "'");
                    break;
                case ",":
                    InsertText("<", ",");
                    break;
                case "-":
                    InsertText("_", "-");
                    break;
                case ".":
                    InsertText(">", ".");
                    break;
                case "/":
                    InsertText("?", "/");
                    break;
                case "0":
                    InsertText(")", "0");
                    break;
                case "1":
                    InsertText("!", "1");
                    break;
                case "2":
                    InsertText("@", "2");
                    break;
                case "3":
                    InsertText("#", "3");
                    break;
                case "4":
                    InsertText("$", "4");
                    break;
                case "5":
                    InsertText("%", "5");
                    break;
                case "6":
                    InsertText("^", "6");
                    break;
                case "7":
                    InsertText("&", "7");
                    break;
                case "8":
                    InsertText("*", "8");
                    break;
                case "9":
                    InsertText("(", "9");
                    break;
                case ";":
                    InsertText(":", ";");
                    break;
                case "=":
                    InsertText("+", "=");
                    break;
                case "[":
                    InsertText("{", "[");
                    break;
                case @"\":
                    InsertText("|", "\\");
                    break;
                case "]":
                    InsertText("}", "]");
                    break;
                case "`":
                    InsertText("~", "`");
                    break;
                case "a":
                    InsertText("A", "a");
                    break;
                case "b":
                    InsertText("B", "b");
                    break;
                case "c":
                    InsertText("C", "c");
                    break;
                case "d":
                    InsertText("D", "d");
                    break;
                case "e":
                    InsertText("E", "e");
                    break;
                case "f":
                    InsertText("F", "f");
                    break;
                case "g":
                    InsertText("G", "g");
                    break;
                case "h":
                    InsertText("H", "h");
                    break;
                case "i":
                    InsertText("I", "i");
                    break;
                case "j":
                    InsertText("J", "j");
                    break;
                case "k":
                    InsertText("K", "k");
                    break;
                case "l":
                    InsertText("L", "l");
                    break;
                case "m":
                    InsertText("M", "m");
                    break;
                case "n":
                    InsertText("N", "n");
                    break;
                case "o":
                    InsertText("O", "o");
                    break;
                case "p":
                    InsertText("P", "p");
                    break;
                case "q":
                    InsertText("Q", "q");
                    break;
                case "r":
                    InsertText("R", "r");
                    break;
                case "s":
                    InsertText("S", "s");
                    break;
                case "t":
                    InsertText("T", "t");
                    break;
                case "u":
                    InsertText("U", "u");
                    break;
                case "v":
                    InsertText("V", "v");
                    break;
                case "w":
                    InsertText("W", "w");
                    break;
                case "x":
                    InsertText("X", "x");
                    break;
                case "y":
                    InsertText("Y", "y");
                    break;
                case "z":
                    InsertText("Z", "z");
                    break;
                case "Left":
                    MoveCaretLeft();
                    break;
                // Returns at once so the shift state is left as it was when the popup closes.
                case "Done":
                    Finish();
                    return true;
                case "Right":
                    MoveCaretRight();
                    break;
                // Returns before the shift release below; otherwise the shift just turned on would
                // be turned straight off again.
                case "Shift":
                    ToggleShift();
                    return true;
                case "Delete":
                    DeleteCharacter();
                    break;
                case "Backspace":
                    Backspace();
                    break;
            }

            // Example: Shift then "a" types "A" and resets to lowercase; with ShiftLock set, "a"
            // types "A" and the shift stays on. Caret and delete keys also release a one-shot
            // shift.
            if (Shifted && !ShiftLock)
            {
                Shifted = false;
                NotifyKeyTextsChanged();
            }

            return true;
        }

        /// <summary>
        /// Enter presses the selected key.
        /// </summary>
        public override bool OnEnter()
        {
            return PressKey();
        }

        /// <summary>
        /// Inserts the shifted or unshifted string at the caret, or replaces the whole text when it
        /// is null or still the starting text, then puts the caret after the inserted string.
        /// </summary>
        private void InsertText(string shiftedText, string unshiftedText)
        {
            if (_TextBox != null)
            {
                // Both conditions must hold to insert in place; null or untouched text is handled
                // by the replacement branch below.
                if (Text != null && Text != _InitialText)
                {
                    // Shifted covers both one-shot and locked shift, since locking keeps Shifted
                    // true.
                    string str = Shifted ? shiftedText : unshiftedText;
                    int caretIndex = _TextBox.CaretIndex;
                    // Example: Text "abc", caret 1, key "x" gives "axbc" and the caret moves to 2.
                    Text =
                        Text.Substring(0, caretIndex) +
                        str +
                        Text.Substring(caretIndex);
                    // Required because Text raises no notification itself; without it the bound
                    // box keeps showing the old text.
                    NotifyOfPropertyChange(() => Text);
                    _TextBox.CaretIndex = caretIndex + str.Length;
                }
                else
                {
                    // Example: starting text "Player", key "a" gives Text "a" and caret 1, so the
                    // starting text is discarded on the first key.
                    Text = Shifted ? shiftedText : unshiftedText;
                    NotifyOfPropertyChange(() => Text);
                    // Caret 1 sits after the single character typed; every InsertText call in
                    // PressKey passes one-character strings.
                    _TextBox.CaretIndex = 1;
                }
            }
        }

        /// <summary>
        /// Cycles off, one-shot, locked, off. Going to or from off refreshes all key labels; going
        /// from one-shot to locked changes only the Shift label.
        /// </summary>
        private void ToggleShift()
        {
            // A locked shift is released by clearing both flags together.
            if (ShiftLock)
            {
                Shifted = false;
                ShiftLock = false;
                NotifyKeyTextsChanged();
            }
            else if (!Shifted)
            {
                Shifted = true;
                NotifyKeyTextsChanged();
            }
            else
            {
                // Letters are already shown shifted, so only the Shift label needs a refresh here.
                ShiftLock = true;
                NotifyOfPropertyChange(() => KeyShiftText);
            }
        }

        /// <summary>
        /// Removes the character after the caret and leaves the caret where it was; if Text is
        /// still the starting text it clears everything instead.
        /// </summary>
        private void DeleteCharacter()
        {
            if (_TextBox == null) return;

            // Untouched text is cleared as a whole rather than edited one character at a time.
            if (Text != _InitialText)
            {
                var index = _TextBox.CaretIndex;

                // The bound is the box's own text length; at the end of the text nothing happens.
                if (!string.IsNullOrEmpty(Text) && index < _TextBox.Text.Length)
                {
                    // Example: Text "abc", caret 1 gives "ac" with the caret kept at 1.
                    Text = Text.Substring(0, index) + Text.Substring(index + 1);
                    NotifyOfPropertyChange(() => Text);
                    _TextBox.CaretIndex = index;
                }
            }
            else
            {
                // The caret is not set here; the box holds no characters after this.
                Text = string.Empty;
                NotifyOfPropertyChange(() => Text);
            }
        }

        /// <summary>
        /// Removes the character before the caret and moves the caret back one; untouched starting
        /// text is cleared as a whole, as in DeleteCharacter.
        /// </summary>
        private void Backspace()
        {
            if (_TextBox == null) return;

            if (Text != _InitialText)
            {
                var index = _TextBox.CaretIndex;

                // At caret 0 there is nothing before it, so the text is left as it is.
                if (!string.IsNullOrEmpty(Text) && index != 0)
                {
                    // Example: Text "abc", caret 2 gives "ac" and the caret moves to 1.
                    Text = Text.Substring(0, index - 1) + Text.Substring(index);
                    NotifyOfPropertyChange(() => Text);
                    _TextBox.CaretIndex = index - 1;
                }
            }
            else
            {
                Text = string.Empty;
                NotifyOfPropertyChange(() => Text);
            }
        }

        /// <summary>
        /// Turns typing off and hides the popup before raising Done, so handlers run with the popup
        /// already closed and can read the final Text.
        /// </summary>
        private void Finish()
        {
            App.MainViewModel.TypingEnabled = false;
            App.MainViewModel.HidePopup();
            // Sender is this view model, so handlers can read Text from it.
            Done?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Moves the caret one place left; with no text box the lifted comparison is false and
        /// nothing happens.
        /// </summary>
        private void MoveCaretLeft()
        {
            if (_TextBox?.CaretIndex > 0)
            {
                _TextBox.CaretIndex--;
            }
        }

        /// <summary>
        /// Moves the caret one place right, stopping at the end of the text.
        /// </summary>
        private void MoveCaretRight()
        {
            // Both values are nullable; if _TextBox is null the comparison is false and the caret
            // is left alone.
            var caretIndex = _TextBox?.CaretIndex;
            var textLength = _TextBox?.Text.Length;

            if (caretIndex < textLength)
            {
                _TextBox.CaretIndex++;
            }
        }

        /// <summary>
        /// Entry point for a key press from the view: the action runs first, then the select sound
        /// plays whatever the key did.
        /// </summary>
        public void OnButtonClick(string button = null)
        {
            PressKey(button);

            // Mouse presses reach this method through OnKeyMouseDown, so they also play the sound.
            App.MainViewModel.Sound.PlaySelect();
        }

        /// <summary>
        /// Up-neighbour table: each case selects the key above the current one and returns true;
        /// false means there is no key above, or a combined direction was pressed, and the input
        /// stays unhandled here.
        /// </summary>
        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            // Held is not used; only a pure up press moves the selection.
            if (!onlyUpPressed) return false;

            // Example: "a" moves to "q", "q" to "1", and "1" returns false because the number row
            // is the top row.
            switch (GetSelectedKey())
            {
                case " ":
                    SetSelectedKey("b");
                    return true;
                case "'":
                    SetSelectedKey(" ");
                    return true;
                case ",":
                    SetSelectedKey("k");
                    return true;
                case "-":
                    SetSelectedKey("p");
                    return true;
                case ".":
                    SetSelectedKey("l");
                    return true;
                case "/":
                    SetSelectedKey("-");
                    return true;
                // The number row is the top of the layout, so up from any digit is not handled.
                case "0":
                    return false;
                case "1":
                    return false;
                case "2":
                    return false;
                case "3":
                    return false;
                case "4":
                    return false;
                case "5":
                    return false;
                case "6":
                    return false;
                case "7":
                    return false;
                case "8":
                    return false;
                case "9":
                    return false;
                case ";":
                    SetSelectedKey(" ");
                    return true;
                case "=":
                    SetSelectedKey("c");
                    return true;
                case "[":
                    SetSelectedKey(" ");
                    return true;
                case @"\":
                    SetSelectedKey(" ");
                    return true;
                case "]":
                    SetSelectedKey("Delete");
                    return true;
                case "`":
                    SetSelectedKey("=");
                    return true;
                case "a":
                    SetSelectedKey("q");
                    return true;
                case "b":
                    SetSelectedKey("g");
                    return true;
                case "c":
                    SetSelectedKey("d");
                    return true;
                case "d":
                    SetSelectedKey("e");
                    return true;
                case "e":
                    SetSelectedKey("3");
                    return true;
                case "f":
                    SetSelectedKey("r");
                    return true;
                case "g":
                    SetSelectedKey("t");
                    return true;
                case "h":
                    SetSelectedKey("y");
                    return true;
                case "i":
                    SetSelectedKey("8");
                    return true;
                case "j":
                    SetSelectedKey("u");
                    return true;
                case "k":
                    SetSelectedKey("i");
                    return true;
                case "l":
                    SetSelectedKey("o");
                    return true;
                case "m":
                    SetSelectedKey("j");
                    return true;
                case "n":
                    SetSelectedKey("h");
                    return true;
                case "o":
                    SetSelectedKey("9");
                    return true;
                case "p":
                    SetSelectedKey("0");
                    return true;
                case "q":
                    SetSelectedKey("1");
                    return true;
                case "r":
                    SetSelectedKey("4");
                    return true;
                case "s":
                    SetSelectedKey("w");
                    return true;
                case "t":
                    SetSelectedKey("5");
                    return true;
                case "u":
                    SetSelectedKey("7");
                    return true;
                case "v":
                    SetSelectedKey("f");
                    return true;
                case "w":
                    SetSelectedKey("2");
                    return true;
                case "x":
                    SetSelectedKey("s");
                    return true;
                case "y":
                    SetSelectedKey("6");
                    return true;
                case "z":
                    SetSelectedKey("a");
                    return true;
                case "Left":
                    SetSelectedKey("Shift");
                    return true;
                // Done sits below Backspace in this layout, and Backspace below the period key.
                case "Done":
                    SetSelectedKey("Backspace");
                    return true;
                case "Right":
                    SetSelectedKey("Shift");
                    return true;
                case "Shift":
                    SetSelectedKey("z");
                    return true;
                case "Delete":
                    SetSelectedKey(",");
                    return true;
                case "Backspace":
                    SetSelectedKey(".");
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Down-neighbour table: the reverse of OnUp for most keys, returning false where nothing
        /// lies below. Example: "q" to "a", "a" to "z", "z" to Shift, Shift to Left.
        /// </summary>
        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            if (!onlyDownPressed) return false;

            // A null selection, as before the view loads, matches no case and falls to the default
            // false.
            switch (GetSelectedKey())
            {
                case " ":
                    SetSelectedKey(";");
                    return true;
                case "'":
                    return false;
                case ",":
                    SetSelectedKey("Delete");
                    return true;
                case "-":
                    SetSelectedKey("/");
                    return true;
                case ".":
                    SetSelectedKey("Backspace");
                    return true;
                case "/":
                    SetSelectedKey("Backspace");
                    return true;
                case "0":
                    SetSelectedKey("p");
                    return true;
                case "1":
                    SetSelectedKey("q");
                    return true;
                case "2":
                    SetSelectedKey("w");
                    return true;
                case "3":
                    SetSelectedKey("e");
                    return true;
                case "4":
                    SetSelectedKey("r");
                    return true;
                case "5":
                    SetSelectedKey("t");
                    return true;
                case "6":
                    SetSelectedKey("y");
                    return true;
                case "7":
                    SetSelectedKey("u");
                    return true;
                case "8":
                    SetSelectedKey("i");
                    return true;
                case "9":
                    SetSelectedKey("o");
                    return true;
                case ";":
                    return false;
                case "=":
                    SetSelectedKey("`");
                    return true;
                case "[":
                    return false;
                case @"\":
                    return false;
                case "]":
                    return false;
                case "`":
                    return false;
                case "a":
                    SetSelectedKey("z");
                    return true;
                case "b":
                    SetSelectedKey(" ");
                    return true;
                case "c":
                    SetSelectedKey("=");
                    return true;
                case "d":
                    SetSelectedKey("c");
                    return true;
                case "e":
                    SetSelectedKey("d");
                    return true;
                case "f":
                    SetSelectedKey("v");
                    return true;
                case "g":
                    SetSelectedKey("b");
                    return true;
                case "h":
                    SetSelectedKey("n");
                    return true;
                case "i":
                    SetSelectedKey("k");
                    return true;
                case "j":
                    SetSelectedKey("m");
                    return true;
                case "k":
                    SetSelectedKey(",");
                    return true;
                case "l":
                    SetSelectedKey(".");
                    return true;
                case "m":
                    SetSelectedKey(" ");
                    return true;
                case "n":
                    SetSelectedKey(" ");
                    return true;
                case "o":
                    SetSelectedKey("l");
                    return true;
                case "p":
                    SetSelectedKey("-");
                    return true;
                case "q":
                    SetSelectedKey("a");
                    return true;
                case "r":
                    SetSelectedKey("f");
                    return true;
                case "s":
                    SetSelectedKey("x");
                    return true;
                case "t":
                    SetSelectedKey("g");
                    return true;
                case "u":
                    SetSelectedKey("j");
                    return true;
                case "v":
                    SetSelectedKey(" ");
                    return true;
                case "w":
                    SetSelectedKey("s");
                    return true;
                case "x":
                    SetSelectedKey("Shift");
                    return true;
                case "y":
                    SetSelectedKey("h");
                    return true;
                case "z":
                    SetSelectedKey("Shift");
                    return true;
                case "Left":
                    return false;
                case "Done":
                    return false;
                case "Right":
                    return false;
                case "Shift":
                    SetSelectedKey("Left");
                    return true;
                case "Delete":
                    SetSelectedKey("]");
                    return true;
                // Backspace leads down to Done, which with Left and Right forms the bottom row and
                // returns false below.
                case "Backspace":
                    SetSelectedKey("Done");
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Left-neighbour table: each case selects the key to the left; "1", "q", "a", "z", Shift
        /// and Left start their rows and return false.
        /// </summary>
        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            if (!onlyLeftPressed) return false;

            // Example: "3" moves to "2", "2" to "1", and "1" returns false.
            switch (GetSelectedKey())
            {
                case " ":
                    SetSelectedKey("=");
                    return true;
                case "'":
                    SetSelectedKey(";");
                    return true;
                case ",":
                    SetSelectedKey("m");
                    return true;
                case "-":
                    SetSelectedKey("l");
                    return true;
                case ".":
                    SetSelectedKey(",");
                    return true;
                case "/":
                    SetSelectedKey(".");
                    return true;
                case "0":
                    SetSelectedKey("9");
                    return true;
                // No wrap-around: left edges are reported as unhandled rather than jumping to the
                // row's far end.
                case "1":
                    return false;
                case "2":
                    SetSelectedKey("1");
                    return true;
                case "3":
                    SetSelectedKey("2");
                    return true;
                case "4":
                    SetSelectedKey("3");
                    return true;
                case "5":
                    SetSelectedKey("4");
                    return true;
                case "6":
                    SetSelectedKey("5");
                    return true;
                case "7":
                    SetSelectedKey("6");
                    return true;
                case "8":
                    SetSelectedKey("7");
                    return true;
                case "9":
                    SetSelectedKey("8");
                    return true;
                case ";":
                    SetSelectedKey(@"\");
                    return true;
                case "=":
                    SetSelectedKey("Shift");
                    return true;
                case "[":
                    SetSelectedKey("'");
                    return true;
                case @"\":
                    SetSelectedKey("`");
                    return true;
                case "]":
                    SetSelectedKey("[");
                    return true;
                case "`":
                    SetSelectedKey("Right");
                    return true;
                case "a":
                    return false;
                case "b":
                    SetSelectedKey("v");
                    return true;
                case "c":
                    SetSelectedKey("x");
                    return true;
                case "d":
                    SetSelectedKey("s");
                    return true;
                case "e":
                    SetSelectedKey("w");
                    return true;
                case "f":
                    SetSelectedKey("d");
                    return true;
                case "g":
                    SetSelectedKey("f");
                    return true;
                case "h":
                    SetSelectedKey("g");
                    return true;
                case "i":
                    SetSelectedKey("u");
                    return true;
                case "j":
                    SetSelectedKey("h");
                    return true;
                case "k":
                    SetSelectedKey("j");
                    return true;
                case "l":
                    SetSelectedKey("k");
                    return true;
                case "m":
                    SetSelectedKey("n");
                    return true;
                case "n":
                    SetSelectedKey("b");
                    return true;
                case "o":
                    SetSelectedKey("i");
                    return true;
                case "p":
                    SetSelectedKey("o");
                    return true;
                case "q":
                    return false;
                case "r":
                    SetSelectedKey("e");
                    return true;
                case "s":
                    SetSelectedKey("a");
                    return true;
                case "t":
                    SetSelectedKey("r");
                    return true;
                case "u":
                    SetSelectedKey("y");
                    return true;
                case "v":
                    SetSelectedKey("c");
                    return true;
                case "w":
                    SetSelectedKey("q");
                    return true;
                case "x":
                    SetSelectedKey("z");
                    return true;
                case "y":
                    SetSelectedKey("t");
                    return true;
                case "z":
                    return false;
                case "Left":
                    return false;
                // Left of Done is the "]" key.
                case "Done":
                    SetSelectedKey("]");
                    return true;
                case "Right":
                    SetSelectedKey("Left");
                    return true;
                case "Shift":
                    return false;
                case "Delete":
                    SetSelectedKey(" ");
                    return true;
                case "Backspace":
                    SetSelectedKey("Delete");
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Right-neighbour table: each case selects the key to the right; "0", "p", "-", "/", Done
        /// and Backspace end their rows and return false.
        /// </summary>
        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            if (!onlyRightPressed) return false;
            switch (GetSelectedKey())
            {
                // Space sits between "=" and Delete in the horizontal order.
                case " ":
                    SetSelectedKey("Delete");
                    return true;
                case "'":
                    SetSelectedKey("[");
                    return true;
                case ",":
                    SetSelectedKey(".");
                    return true;
                case "-":
                    return false;
                case ".":
                    SetSelectedKey("/");
                    return true;
                case "/":
                    return false;
                case "0":
                    return false;
                case "1":
                    SetSelectedKey("2");
                    return true;
                case "2":
                    SetSelectedKey("3");
                    return true;
                case "3":
                    SetSelectedKey("4");
                    return true;
                case "4":
                    SetSelectedKey("5");
                    return true;
                case "5":
                    SetSelectedKey("6");
                    return true;
                case "6":
                    SetSelectedKey("7");
                    return true;
                case "7":
                    SetSelectedKey("8");
                    return true;
                case "8":
                    SetSelectedKey("9");
                    return true;
                case "9":
                    SetSelectedKey("0");
                    return true;
                case ";":
                    SetSelectedKey("'");
                    return true;
                case "=":
                    SetSelectedKey(" ");
                    return true;
                case "[":
                    SetSelectedKey("]");
                    return true;
                case @"\":
                    SetSelectedKey(";");
                    return true;
                case "]":
                    SetSelectedKey("Done");
                    return true;
                case "`":
                    SetSelectedKey(@"\");
                    return true;
                case "a":
                    SetSelectedKey("s");
                    return true;
                case "b":
                    SetSelectedKey("n");
                    return true;
                case "c":
                    SetSelectedKey("v");
                    return true;
                case "d":
                    SetSelectedKey("f");
                    return true;
                case "e":
                    SetSelectedKey("r");
                    return true;
                case "f":
                    SetSelectedKey("g");
                    return true;
                case "g":
                    SetSelectedKey("h");
                    return true;
                case "h":
                    SetSelectedKey("j");
                    return true;
                case "i":
                    SetSelectedKey("o");
                    return true;
                case "j":
                    SetSelectedKey("k");
                    return true;
                case "k":
                    SetSelectedKey("l");
                    return true;
                case "l":
                    SetSelectedKey("-");
                    return true;
                case "m":
                    SetSelectedKey(",");
                    return true;
                case "n":
                    SetSelectedKey("m");
                    return true;
                case "o":
                    SetSelectedKey("p");
                    return true;
                case "p":
                    return false;
                case "q":
                    SetSelectedKey("w");
                    return true;
                case "r":
                    SetSelectedKey("t");
                    return true;
                case "s":
                    SetSelectedKey("d");
                    return true;
                case "t":
                    SetSelectedKey("y");
                    return true;
                case "u":
                    SetSelectedKey("i");
                    return true;
                case "v":
                    SetSelectedKey("b");
                    return true;
                case "w":
                    SetSelectedKey("e");
                    return true;
                case "x":
                    SetSelectedKey("c");
                    return true;
                case "y":
                    SetSelectedKey("u");
                    return true;
                case "z":
                    SetSelectedKey("x");
                    return true;
                // Example: Left moves to Right, then to "`", so the caret keys are passed in that
                // order.
                case "Left":
                    SetSelectedKey("Right");
                    return true;
                case "Done":
                    return false;
                case "Right":
                    SetSelectedKey("`");
                    return true;
                case "Shift":
                    SetSelectedKey("=");
                    return true;
                case "Delete":
                    SetSelectedKey("Backspace");
                    return true;
                case "Backspace":
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Page keys are not used by the keyboard and are reported as unhandled.
        /// </summary>
        public override bool OnPageDown()
        {
            return false;
        }

        public override bool OnPageUp()
        {
            return false;
        }

        /// <summary>
        /// Scales text size and spacing from the screen height, then raises change events, because
        /// the private setters raise none.
        /// </summary>
        public override void Remeasure()
        {
            // Every size below is a fixed fraction of this one value.
            double height = WpfTools.ScreenHeight;

            // Example: a height of 1080 gives font 24, key, text margin and padding 7.2, and root
            // margin 5.4.
            FontSize = height / 45;
            KeyMargin = new Thickness(height / 150);
            RootMargin = new Thickness(height / 200);
            TextMargin = new Thickness(height / 150);
            TextPadding = new Thickness(height / 150);

            // The view sees the new sizes only after these notifications; the assignments above do
            // not update bindings.
            NotifyOfPropertyChange(() => FontSize);
            NotifyOfPropertyChange(() => KeyMargin);
            NotifyOfPropertyChange(() => RootMargin);
            NotifyOfPropertyChange(() => TextMargin);
            NotifyOfPropertyChange(() => TextPadding);
        }

        /// <summary>
        /// Keeps the selected key in step with whichever key button becomes checked, by mouse, by
        /// SetSelectedKey or by the initial Done selection.
        /// </summary>
        private void OnKeyChecked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton b)
            {
                _FirstFocusedButton = b;
                m_LastButton = b.Tag?.ToString();
            }            
        }

        /// <summary>
        /// Passes the button's tag to OnButtonClick; a missing tag becomes null, which PressKey
        /// treats as the selected key.
        /// </summary>
        private void OnKeyMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs during the preview phase, before the button processes the press itself.
            OnButtonClick((sender as RadioButton)?.Tag?.ToString());
        }

        /// <summary>
        /// Shared by LostKeyboardFocus and Loaded, so focus returns to the box whenever it leaves.
        /// </summary>
        private void OnFocusTextBox(object sender, EventArgs e)
        {
            _TextBox.Focus();
        }

        /// <summary>
        /// Copies the box's text into Text so typing on a physical keyboard is seen by the editing
        /// methods, and selects the starting text once.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            // Assigned without notification; the value comes from the box itself.
            Text = _TextBox.Text;

            // Selects all only when the box still shows the starting text, is not empty, and this
            // has not happened before.
            if (m_Remeasuring || _TextBox.Text.Length == 0 || Text != _InitialText) return;

            // Set before SelectAll so this branch cannot run again.
            m_Remeasuring = true;
            _TextBox.SelectAll();
        }

        /// <summary>
        /// Refreshes every key label after Shifted changes, including Shift's own label; the
        /// Key*Text properties are computed and raise nothing themselves.
        /// </summary>
        private void NotifyKeyTextsChanged()
        {
            NotifyOfPropertyChange(() => Key1Text);
            NotifyOfPropertyChange(() => Key2Text);
            NotifyOfPropertyChange(() => Key3Text);
            NotifyOfPropertyChange(() => Key4Text);
            NotifyOfPropertyChange(() => Key5Text);
            NotifyOfPropertyChange(() => Key6Text);
            NotifyOfPropertyChange(() => Key7Text);
            NotifyOfPropertyChange(() => Key8Text);
            NotifyOfPropertyChange(() => Key9Text);
            NotifyOfPropertyChange(() => Key0Text);
            NotifyOfPropertyChange(() => KeyQText);
            NotifyOfPropertyChange(() => KeyWText);
            NotifyOfPropertyChange(() => KeyEText);
            NotifyOfPropertyChange(() => KeyRText);
            NotifyOfPropertyChange(() => KeyTText);
            NotifyOfPropertyChange(() => KeyYText);
            NotifyOfPropertyChange(() => KeyUText);
            NotifyOfPropertyChange(() => KeyIText);
            NotifyOfPropertyChange(() => KeyOText);
            NotifyOfPropertyChange(() => KeyPText);
            NotifyOfPropertyChange(() => KeyAText);
            NotifyOfPropertyChange(() => KeySText);
            NotifyOfPropertyChange(() => KeyDText);
            NotifyOfPropertyChange(() => KeyFText);
            NotifyOfPropertyChange(() => KeyGText);
            NotifyOfPropertyChange(() => KeyHText);
            NotifyOfPropertyChange(() => KeyJText);
            NotifyOfPropertyChange(() => KeyKText);
            NotifyOfPropertyChange(() => KeyLText);
            NotifyOfPropertyChange(() => KeyDashText);
            NotifyOfPropertyChange(() => KeyZText);
            NotifyOfPropertyChange(() => KeyXText);
            NotifyOfPropertyChange(() => KeyCText);
            NotifyOfPropertyChange(() => KeyVText);
            NotifyOfPropertyChange(() => KeyBText);
            NotifyOfPropertyChange(() => KeyNText);
            NotifyOfPropertyChange(() => KeyMText);
            NotifyOfPropertyChange(() => KeyCommaText);
            NotifyOfPropertyChange(() => KeyPeriodText);
            NotifyOfPropertyChange(() => KeySlashText);
            NotifyOfPropertyChange(() => KeyShiftText);
            NotifyOfPropertyChange(() => KeyEqualsText);
            NotifyOfPropertyChange(() => KeySpaceText);
            NotifyOfPropertyChange(() => KeyDeleteText);
            NotifyOfPropertyChange(() => KeyBackspaceText);
            NotifyOfPropertyChange(() => KeyBacktickText);
            NotifyOfPropertyChange(() => KeyBackslashText);
            NotifyOfPropertyChange(() => KeyLeftText);
            NotifyOfPropertyChange(() => KeyRightText);
            NotifyOfPropertyChange(() => KeyColonText);
            NotifyOfPropertyChange(() => KeyQuotesText);
            NotifyOfPropertyChange(() => KeyLeftBraceText);
            NotifyOfPropertyChange(() => KeyRightBraceText);
            NotifyOfPropertyChange(() => KeyDoneText);
        }

    }
}
