/*
 * Base for per-game view-models: adds a plain Game property, with no change notice, on top of
 * Caliburn.Micro's PropertyChangedBase.
 */
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public abstract class GameViewModelBase : PropertyChangedBase
    {
        private Game m_Game;

        public Game Game
        {
            get {
                return m_Game;
            }
            set {
                m_Game = value;
            }
        }

        protected GameViewModelBase()
        {
        }
    }
}
