/*
 * An empty view-model that holds no state and has only a default constructor.
 */
namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class GameTextViewModel
    {
        public GameTextViewModel()
        {
        }
    }
}
