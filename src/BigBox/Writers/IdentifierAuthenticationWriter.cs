using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace BigBox.Writers
{
    internal class IdentifierAuthenticationWriter : MenuActionBase
    {
        public IdentifierAuthenticationWriter()
            : base(null)
        {
        }

        /// <summary>
        /// No game is needed. Entering rotates the cover-flow models by -90 degrees.
        /// </summary>
        public override void OnEnter()
        {
            FlowModel.RotateModelsLeftRight(-90.0);
        }
    }
}
