/*
 * Wraps a caller-supplied delegate as a menu action with no game; entering it just calls the
 * delegate.
 */
using System;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
	public class MethodMenuAction : MenuActionBase
	{
		private readonly Action m_Method;

		public MethodMenuAction(Action method) : base(null)
		{
			m_Method = method;
		}

		public override void OnEnter()
		{
			m_Method();
		}
	}
}
