/*
 * A menu action with no game attached; when entered, it turns the cover-flow models through a
 * fixed -90 via FlowModel.
 */
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
    internal class RotateModelsMenuAction : MenuActionBase
    {
        public RotateModelsMenuAction()
            : base(null)
        {
        }

        public override void OnEnter()
        {
            FlowModel.RotateModelsLeftRight(-90.0);
        }
    }
}
