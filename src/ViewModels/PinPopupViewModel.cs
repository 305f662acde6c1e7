/*
 * Drives an on-screen PIN keypad popup that works with directional input and with the mouse. The
 * keys form a grid of 7 8 9 / 4 5 6 / 1 2 3 / 0 Delete Done. OnUp, OnDown, OnLeft and OnRight move
 * _Highlighted around that grid, and SetHighlighted checks the matching RadioButton. OnEnter and
 * the mouse handlers append the chosen digit to _PinResponse and add a '*' to the Pin mask, so the
 * two strings grow and shrink together. Done hides the popup and passes the real digits to the
 * callback supplied at construction, while Escape only hides it. The button references stay null
 * until AttachView looks them up.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{

    public class PinPopupViewModel : ChildViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Both PIN strings start empty rather than null, so the Length checks in the delete paths
        /// are safe from the first keypress. The highlight starts on 7, the top-left key, which
        /// AttachView also checks so the view and the field agree.
        /// </summary>
        public PinPopupViewModel(string text, Action<string> doneAction)
        {
            Text = text;
            _Pin = _PinResponse = string.Empty;
            _DoneAction = doneAction;
            _Highlighted = HighlightedButton.Number7;
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Receives the raw digit string when Done is chosen by Enter or by mouse. It is invoked
        /// only after HidePopup has been called.
        /// </summary>
        readonly Action<string> _DoneAction;

        /// <summary>
        /// Keys of the keypad. Number0 to Number9 carry their digit as their value, but the code
        /// only compares members and never does arithmetic on them.
        /// </summary>
        private enum HighlightedButton : byte
        {
            Number0 = 0,
            Number1 = 1,
            Number2 = 2,
            Number3 = 3,
            Number4 = 4,
            Number5 = 5,
            Number6 = 6,
            Number7 = 7,
            Number8 = 8,
            Number9 = 9,
            Delete = 10,
            Done = 11
        }

        #endregion

        /// <summary>
        /// Stores the new highlight at once, then checks the matching RadioButton through
        /// Threading.Invoke at Input dispatcher priority, so the visible check can lag behind
        /// _Highlighted. A button that AttachView did not find is skipped: the field still changes,
        /// but nothing is checked.
        /// </summary>
        private void SetHighlighted(HighlightedButton button)
        {
            _Highlighted = button;
            Threading.Invoke(() =>
            {
                switch (button)
                {
                    case HighlightedButton.Number0:
                        if (Num0Button != null)
                            Num0Button.IsChecked = true;
                        break;
                    case HighlightedButton.Number1:
                        if (Num1Button != null)
                            Num1Button.IsChecked = true;
                        break;
                    case HighlightedButton.Number2:
                        if (Num2Button != null)
                            Num2Button.IsChecked = true;
                        break;
                    case HighlightedButton.Number3:
                        if (Num3Button != null)
                            Num3Button.IsChecked = true;
                        break;
                    case HighlightedButton.Number4:
                        if (Num4Button != null)
                            Num4Button.IsChecked = true;
                        break;
                    case HighlightedButton.Number5:
                        if (Num5Button != null)
                            Num5Button.IsChecked = true;
                        break;
                    case HighlightedButton.Number6:
                        if (Num6Button != null)
                            Num6Button.IsChecked = true;
                        break;
                    case HighlightedButton.Number7:
                        if (Num7Button != null)
                            Num7Button.IsChecked = true;
                        break;
                    case HighlightedButton.Number8:
                        if (Num8Button != null)
                            Num8Button.IsChecked = true;
                        break;
                    case HighlightedButton.Number9:
                        if (Num9Button != null)
                            Num9Button.IsChecked = true;
                        break;

                    case HighlightedButton.Done:
                        if (DoneButton != null)
                            DoneButton.IsChecked = true;
                        break;

                    case HighlightedButton.Delete:
                        if (DeleteButton != null)
                            DeleteButton.IsChecked = true;
                        break;
                }
            }, System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// Hides the popup without calling _DoneAction, so any digits typed so far never reach the
        /// callback. The method returns true in every case.
        /// </summary>
        public override bool OnEscape(bool held)
        {
            App.MainViewModel.HidePopup();
            return true;
        }

        /// <summary>
        /// Acts on whichever button is checked, not on _Highlighted. It tests 0 to 9, then Delete,
        /// then Done, and only the first match runs. A digit adds itself to _PinResponse and one
        /// '*' to Pin: pressing 4 then 2 gives "42" and "**". With no button checked nothing
        /// changes, yet true is still returned.
        /// </summary>
        public override bool OnEnter()
        {
            if (Num0Button?.IsChecked == true)
            {
                _PinResponse += "0";
                Pin += "*";
            }
            else if (Num1Button?.IsChecked == true)
            {
                _PinResponse += "1";
                Pin += "*";
            }
            else if (Num2Button?.IsChecked == true)
            {
                _PinResponse += "2";
                Pin += "*";
            }
            else if (Num3Button?.IsChecked == true)
            {
                _PinResponse += "3";
                Pin += "*";
            }
            else if (Num4Button?.IsChecked == true)
            {
                _PinResponse += "4";
                Pin += "*";
            }
            else if (Num5Button?.IsChecked == true)
            {
                _PinResponse += "5";
                Pin += "*";
            }
            else if (Num6Button?.IsChecked == true)
            {
                _PinResponse += "6";
                Pin += "*";
            }
            else if (Num7Button?.IsChecked == true)
            {
                _PinResponse += "7";
                Pin += "*";
            }
            else if (Num8Button?.IsChecked == true)
            {
                _PinResponse += "8";
                Pin += "*";
            }
            else if (Num9Button?.IsChecked == true)
            {
                _PinResponse += "9";
                Pin += "*";
            }
            else if (DeleteButton?.IsChecked == true)
            {
                // Each string is trimmed under its own length guard, so Delete on an empty entry
                // leaves both strings unchanged.
                if (_PinResponse.Length > 0)
                {
                    _PinResponse = _PinResponse.Substring(0, _PinResponse.Length - 1);
                }
                if (Pin.Length > 0)
                {
                    Pin = Pin.Substring(0, Pin.Length - 1);
                }
            }
            else if (DoneButton?.IsChecked == true)
            {
                // Hides the popup first, then hands the callback the real digits rather than the
                // masked Pin. If no digit was entered, the callback receives an empty string.
                App.MainViewModel.HidePopup();
                _DoneAction(_PinResponse);
            }
            return true;
        }

        /// <summary>
        /// Moves one row up and keeps the column. Delete sits under 2, so Up from Delete goes to 2,
        /// and Up from 0 goes to 1. The top row (7, 8, 9) matches no branch and returns false, as
        /// does any call where onlyUpPressed is false.
        /// </summary>
        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            if (!onlyUpPressed)
            {
                return false;
            }

            if (_Highlighted == HighlightedButton.Number4)
            {
                SetHighlighted(HighlightedButton.Number7);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number5)
            {
                SetHighlighted(HighlightedButton.Number8);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number6)
            {
                SetHighlighted(HighlightedButton.Number9);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number1)
            {
                SetHighlighted(HighlightedButton.Number4);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number2)
            {
                SetHighlighted(HighlightedButton.Number5);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number3)
            {
                SetHighlighted(HighlightedButton.Number6);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number0)
            {
                SetHighlighted(HighlightedButton.Number1);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Delete)
            {
                SetHighlighted(HighlightedButton.Number2);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Done)
            {
                SetHighlighted(HighlightedButton.Number3);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors OnUp, moving one row down in the same column. For example, 3 goes to Done and 2
        /// goes to Delete. The bottom row (0, Delete, Done) returns false.
        /// </summary>
        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            if (!onlyDownPressed)
            {
                return false;
            }

            if (_Highlighted == HighlightedButton.Number7)
            {
                SetHighlighted(HighlightedButton.Number4);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number8)
            {
                SetHighlighted(HighlightedButton.Number5);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number9)
            {
                SetHighlighted(HighlightedButton.Number6);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number4)
            {
                SetHighlighted(HighlightedButton.Number1);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number5)
            {
                SetHighlighted(HighlightedButton.Number2);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number6)
            {
                SetHighlighted(HighlightedButton.Number3);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number1)
            {
                SetHighlighted(HighlightedButton.Number0);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number2)
            {
                SetHighlighted(HighlightedButton.Delete);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number3)
            {
                SetHighlighted(HighlightedButton.Done);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves one column left within the current row; Done goes to Delete and Delete goes to 0.
        /// The left column (7, 4, 1, 0) has no branch, so the highlight does not wrap and false is
        /// returned.
        /// </summary>
        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            if (!onlyLeftPressed)
            {
                return false;
            }

            if (_Highlighted == HighlightedButton.Number8)
            {
                SetHighlighted(HighlightedButton.Number7);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number5)
            {
                SetHighlighted(HighlightedButton.Number4);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number2)
            {
                SetHighlighted(HighlightedButton.Number1);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Delete)
            {
                SetHighlighted(HighlightedButton.Number0);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number9)
            {
                SetHighlighted(HighlightedButton.Number8);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number6)
            {
                SetHighlighted(HighlightedButton.Number5);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number3)
            {
                SetHighlighted(HighlightedButton.Number2);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Done)
            {
                SetHighlighted(HighlightedButton.Delete);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves one column right within the current row; 0 goes to Delete and Delete goes to Done.
        /// The right column (9, 6, 3, Done) returns false with no wrap.
        /// </summary>
        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            if (!onlyRightPressed)
            {
                return false;
            }

            if (_Highlighted == HighlightedButton.Number7)
            {
                SetHighlighted(HighlightedButton.Number8);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number4)
            {
                SetHighlighted(HighlightedButton.Number5);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number1)
            {
                SetHighlighted(HighlightedButton.Number2);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number0)
            {
                SetHighlighted(HighlightedButton.Delete);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number8)
            {
                SetHighlighted(HighlightedButton.Number9);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number5)
            {
                SetHighlighted(HighlightedButton.Number6);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Number2)
            {
                SetHighlighted(HighlightedButton.Number3);
                return true;
            }
            else if (_Highlighted == HighlightedButton.Delete)
            {
                SetHighlighted(HighlightedButton.Done);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Page keys have no role on the keypad and always return false.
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
        /// Runs the base attach first. Then, only on the first call where View is a UserControl, it
        /// sizes the font and looks up the twelve named RadioButtons, storing each one found and
        /// hooking its PreviewMouseLeftButtonDown. Later calls skip this, so the button references
        /// and handlers stay tied to the first such view. A non-UserControl view returns before the
        /// flag is set, so it does not use up the one-time setup.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            if (!(View is UserControl control))
            {
                return;
            }

            if (!m_FirstTimeSetup)
            {
                m_FirstTimeSetup = true;
                double height = WpfTools.ScreenHeight;
                // Font size scales with screen height: a 1080-pixel screen gives 1080 / 28.5 ≈
                // 37.9.
                FontSize = height / 28.5;
                // FontSize's setter raises no change notification, so it is raised here for the
                // view.
                NotifyOfPropertyChange(() => FontSize);
                if (control.FindName("Num0Button") is RadioButton num0Button)
                {
                    Num0Button = num0Button;
                    Num0Button.PreviewMouseLeftButtonDown += Num0Button_PreviewMouseLeftButtonDown;
                }
                if (control.FindName("Num1Button") is RadioButton num1Button)
                {
                    Num1Button = num1Button;
                    Num1Button.PreviewMouseLeftButtonDown += Num1Button_PreviewMouseLeftButtonDown;
                }
                if (control.FindName("Num2Button") is RadioButton num2Button)
                {
                    Num2Button = num2Button;
                    Num2Button.PreviewMouseLeftButtonDown += Num2Button_PreviewMouseLeftButtonDown;
                }
                if (control.FindName("Num3Button") is RadioButton num3Button)
                {
                    Num3Button = num3Button;
                    Num3Button.PreviewMouseLeftButtonDown += Num3Button_PreviewMouseLeftButtonDown;
                }
                if (control.FindName("Num4Button") is RadioButton num4Button)
                {
                    Num4Button = num4Button;
                    Num4Button.PreviewMouseLeftButtonDown += Num4Button_PreviewMouseLeftButtonDown;
                }
                if (control.FindName("Num5Button") is RadioButton num5Button)
                {
                    Num5Button = num5Button;
                    Num5Button.PreviewMouseLeftButtonDown += Num5Button_PreviewMouseLeftButtonDown;
                }
                if (control.FindName("Num6Button") is RadioButton num6Button)
                {
                    Num6Button = num6Button;
                    Num6Button.PreviewMouseLeftButtonDown += Num6Button_PreviewMouseLeftButtonDown;
                }
                if (control.FindName("Num7Button") is RadioButton num7Button)
                {
                    Num7Button = num7Button;
                    // Checks 7 to match the constructor's starting _Highlighted.
                    Num7Button.IsChecked = true;
                    Num7Button.PreviewMouseLeftButtonDown += Num7Button_PreviewMouseLeftButtonDown;
                }
                if (control.FindName("Num8Button") is RadioButton num8Button)
                {
                    Num8Button = num8Button;
                    Num8Button.PreviewMouseLeftButtonDown += Num8Button_PreviewMouseLeftButtonDown;
                }
                if (control.FindName("Num9Button") is RadioButton num9Button)
                {
                    Num9Button = num9Button;
                    Num9Button.PreviewMouseLeftButtonDown += Num9Button_PreviewMouseLeftButtonDown;
                }
                if (control.FindName("DeleteButton") is RadioButton deleteButton)
                {
                    DeleteButton = deleteButton;
                    DeleteButton.PreviewMouseLeftButtonDown += DeleteButton_PreviewMouseLeftButtonDown;
                }
                if (control.FindName("DoneButton") is RadioButton doneButton)
                {
                    DoneButton = doneButton;
                    DoneButton.PreviewMouseLeftButtonDown += DoneButton_PreviewMouseLeftButtonDown;
                }
            }
        }

        /// <summary>
        /// Set to true once by AttachView and never reset.
        /// </summary>
        bool m_FirstTimeSetup;
        double m_FontSize;
        /// <summary>
        /// Masked text holding one '*' per entered digit, exposed through Pin.
        /// </summary>
        string _Pin;
        /// <summary>
        /// The actual digits. Every append and delete updates this string together with _Pin, so
        /// both keep the same length.
        /// </summary>
        string _PinResponse;
        string m_Text;
        /// <summary>
        /// The key the directional methods move from; OnEnter reads IsChecked instead of this
        /// field.
        /// </summary>
        HighlightedButton _Highlighted;
        bool m_CompletedEntry;
        /// <summary>
        /// Each button reference stays null until AttachView finds a control of that name.
        /// </summary>
        RadioButton Num0Button;
        RadioButton Num1Button;
        RadioButton Num2Button;
        RadioButton Num3Button;
        RadioButton Num4Button;
        RadioButton Num5Button;
        RadioButton Num6Button;
        RadioButton Num7Button;
        RadioButton Num8Button;
        RadioButton Num9Button;
        RadioButton DeleteButton;
        RadioButton DoneButton;

        /// <summary>
        /// Mouse presses append the digit directly, exactly as OnEnter does, and leave _Highlighted
        /// unchanged.
        /// </summary>
        private void Num0Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _PinResponse += "0";
            Pin += "*";
        }

        private void Num1Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _PinResponse += "1";
            Pin += "*";
        }

        private void Num2Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _PinResponse += "2";
            Pin += "*";
        }

        private void Num3Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _PinResponse += "3";
            Pin += "*";
        }

        private void Num4Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _PinResponse += "4";
            Pin += "*";
        }

        private void Num5Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _PinResponse += "5";
            Pin += "*";
        }

        private void Num6Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _PinResponse += "6";
            Pin += "*";
        }

        private void Num7Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _PinResponse += "7";
            Pin += "*";
        }

        private void Num8Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _PinResponse += "8";
            Pin += "*";
        }

        private void Num9Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _PinResponse += "9";
            Pin += "*";
        }

        /// <summary>
        /// Uses the same guarded one-character trim as the Delete branch of OnEnter.
        /// </summary>
        private void DeleteButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_PinResponse.Length > 0)
            {
                _PinResponse = _PinResponse.Substring(0, _PinResponse.Length - 1);
            }
            if (Pin.Length > 0)
            {
                Pin = Pin.Substring(0, Pin.Length - 1);
            }
        }

        /// <summary>
        /// Works like choosing Done with Enter: hides the popup, then passes the raw digits to the
        /// callback.
        /// </summary>
        private void DoneButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            App.MainViewModel.HidePopup();
            _DoneAction(_PinResponse);
        }

        public bool CompletedEntry
        {
            get { return m_CompletedEntry; }
            set { m_CompletedEntry = value; }
        }

        /// <summary>
        /// Label text is read from the Strings resource class on each access.
        /// </summary>
        public string DeleteText => Strings.LabelDelete;

        /// <summary>
        /// The private setter means only AttachView assigns this, and it raises the change
        /// notification itself.
        /// </summary>
        public double FontSize
        {
            get { return m_FontSize; }
            private set { m_FontSize = value; }
        }

        public string DoneText => Strings.LabelDone;

        /// <summary>
        /// Raises a change notification only when the value actually differs, so assigning an equal
        /// string does not refresh the view.
        /// </summary>
        public string Pin
        {
            get => _Pin;
            set
            {
                if (_Pin == value)
                {
                    return;
                }
                _Pin = value;
                NotifyOfPropertyChange(() => Pin);
            }
        }

        /// <summary>
        /// Caption set by the constructor. Its setter raises no change notification, so a later
        /// assignment is not announced to the view.
        /// </summary>
        public string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }
}
