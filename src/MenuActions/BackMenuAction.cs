/*
 * Menu action that runs the callback supplied at construction, such as an escape handler, when
 * entered; the callback must be non-null.
 */
using System;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions {
    public class BackMenuAction : MenuActionBase {

        private readonly Action _Callback;

        public BackMenuAction(Game game, Action onEscape) : base(game) { _Callback = onEscape; }

        public override void OnEnter() {
            _Callback();
        }
    }
}
