/*
 * Runs the supplied delegate only for premium users; other users get the given telemetry tag
 * recorded and the trial restriction popup shown.
 */
using System;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
	public class PremiumOnlyMethodMenuAction : MenuActionBase
	{
		private readonly Action m_Method;
		private readonly string m_Telemetry;

		public PremiumOnlyMethodMenuAction(string telemetry, Action method)
			: base(null)
		{
			m_Telemetry = telemetry;
			m_Method = method;
		}

		public override void OnEnter()
		{
			if (Root.StateManager.IsPremium)
			{
				m_Method?.Invoke();
			}
			else
			{
				Telemetry.TrialPopupShown(m_Telemetry);

				App.MainViewModel.ShowTrialRestrictionPopup();
			}
		}
	}
}
