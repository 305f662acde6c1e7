/*
 * Preview of a game's model, driven by controller and keyboard input. AttachView takes the
 * FlowModel that is the view's content. Every move, rotate and zoom request is posted through
 * Threading.Invoke at input priority and applied to that FlowModel, and does nothing while none is
 * attached. Escape and Enter both go back through the main view model. The direction handlers
 * queue a fixed step and return false, while page up and page down do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Views;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels;

public class ModelPreviewViewModel : ChildViewModelBase
{
    private bool _isAttachedToView;

    private FlowModel _flowModel;

    private readonly Game m_Game;

    public Game Game => m_Game;

    public ModelPreviewViewModel(Game game)
    {
        m_Game = game;
    }

    public override void AttachView(object view, object context = null)
    {
        // Once a FlowModel has been found, later attach calls are ignored, including
        // base.AttachView. If the view had no FlowModel the flag stays false, and a later attach
        // can try again.
        if (_isAttachedToView)
        {
            return;
        }
        base.AttachView(view, context);
        if (view is UserControl userControl)
        {
            _flowModel = userControl.Content as FlowModel;
            _isAttachedToView = _flowModel != null;
        }
    }

    /// <summary>
    /// Escape, held or not, leaves the preview through Back and returns true, just as Enter does.
    /// </summary>
    public override bool OnEscape(bool held)
    {
        App.MainViewModel?.Back();
        return true;
    }

    public override bool OnEnter()
    {
        App.MainViewModel?.Back();
        return true;
    }

    public override bool OnUp(bool held, bool onlyUpPressed)
    {
        // The step is queued at input priority rather than run inline, and the handler returns
        // false.
        Threading.Invoke(TranslateModelUp, DispatcherPriority.Input);
        return false;
    }

    public override bool OnDown(bool held, bool onlyDownPressed)
    {
        Threading.Invoke(TranslateModelDown, DispatcherPriority.Input);
        return false;
    }

    public override bool OnLeft(bool held, bool onlyLeftPressed)
    {
        Threading.Invoke(TranslateModelLeft, DispatcherPriority.Input);
        return false;
    }

    public override bool OnRight(bool held, bool onlyRightPressed)
    {
        Threading.Invoke(TranslateModelRight, DispatcherPriority.Input);
        return false;
    }

    public override bool OnPageDown()
    {
        return false;
    }

    public override bool OnPageUp()
    {
        return false;
    }

    public void RotateModel(bool left, bool right, bool up, bool down)
    {
        if (left || right || up || down)
        {
            Threading.Invoke(delegate
            {
                _flowModel?.RotateModel(left, right, up, down);
            }, DispatcherPriority.Input);
        }
    }

    public void RotateModel(double left, double right, double up, double down)
    {
        // The analog overload acts when at least one of the four values is 0.001 or more. For
        // example, all four at 0.0005 do nothing, while right at 0.3 passes.
        if (!(left < 0.001) || !(right < 0.001) || !(up < 0.001) || !(down < 0.001))
        {
            Threading.Invoke(delegate
            {
                _flowModel?.RotateModel(left, right, up, down);
            }, DispatcherPriority.Input);
        }
    }

    public void TranslateModel(bool left, bool right, bool up, bool down)
    {
        if (left || right || up || down)
        {
            Threading.Invoke(delegate
            {
                _flowModel?.TranslateModel(left, right, up, down);
            }, DispatcherPriority.Input);
        }
    }

    public void TranslateModel(double left, double right, double up, double down)
    {
        if (!(left < 0.001) || !(right < 0.001) || !(up < 0.001) || !(down < 0.001))
        {
            Threading.Invoke(delegate
            {
                // Opposing inputs are netted and scaled by 0.0125. Left 1 with right 0.2 gives
                // 0.01 on the first axis, and down 0 with up 1 gives -0.0125 on the second. The
                // flag passed is false, whereas the fixed steps below pass true.
                _flowModel?.TranslateModel(0.0125 * (left - right), 0.0125 * (down - up), false);
            }, DispatcherPriority.Input);
        }
    }

    public void ZoomIn()
    {
        Threading.Invoke(ModelZoomIn, DispatcherPriority.Input);
    }

    public void ZoomOut()
    {
        Threading.Invoke(ModelZoomOut, DispatcherPriority.Input);
    }

    private void TranslateModelUp()
    {
        // Fixed digital steps are 0.05 per press. Up is negative on the second axis and right is
        // negative on the first, the same signs the analog overload produces.
        _flowModel?.TranslateModel(0.0, -0.05, true);
    }

    private void TranslateModelDown()
    {
        _flowModel?.TranslateModel(0.0, 0.05, true);
    }

    private void TranslateModelLeft()
    {
        _flowModel?.TranslateModel(0.05, 0.0, true);
    }

    private void TranslateModelRight()
    {
        _flowModel?.TranslateModel(-0.05, 0.0, true);
    }

    private void ModelZoomIn()
    {
        _flowModel?.ZoomIn();
    }

    private void ModelZoomOut()
    {
        _flowModel?.ZoomOut();
    }
}
