/*
 * Starts the emulator program behind the selected game without passing it the game, and only for
 * premium users. Other users trigger trial telemetry and the restriction popup. The program is
 * chosen in this order: the bundled ThirdParty executable when Game.UseDosBox or Game.UseScummVm
 * is set, or else the emulator registered under Game.EmulatorId. A missing executable shows an
 * error message instead.
 */
using System.Diagnostics;
using System.IO;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
	public class OpenEmulatorMenuAction : MenuActionBase
	{
		public OpenEmulatorMenuAction(Game game) : base(game)
		{
		}

		public override void OnEnter()
		{
			if (Root.StateManager.IsPremium)
			{
				if (Game.UseDosBox)
				{
					var dosBox = FileHelper.GetFullPath("ThirdParty\\DOSBox\\DOSBox.exe");
					if (File.Exists(dosBox))
					{
						var folder = Path.GetDirectoryName(dosBox);
						if (folder != null)
						{
							// The working directory is set to the executable's folder before the
							// start, and it stays changed for the process afterwards.
							Directory.SetCurrentDirectory(folder);
						}
						Process.Start(dosBox, "-noconsole");
					}
					else
					{
						App.MainViewModel?.ShowMessage(Properties.Strings.ErrorDosBoxNotFound, null, true, 0.5f, 0.34f);
					}
				}
				else if (Game.UseScummVm)
				{
					var scummVm = FileHelper.GetFullPath("ThirdParty\\ScummVM\\scummvm.exe");
					if (File.Exists(scummVm))
					{
						Process.Start(scummVm, "--no-console");
					}
					else
					{
						App.MainViewModel?.ShowMessage(Properties.Strings.ErrorScummVmNotFound, null, true, 0.5f, 0.34f);
					}
				}
				else if (!string.IsNullOrEmpty(Game.EmulatorId))
				{
					// An empty id, or one not found among the emulators, ends with no message.
					if (Root.DataManager.Emulators.ContainsKey(Game.EmulatorId))
					{
						var fileName = FileHelper.GetFullPath(Root.DataManager.Emulators[Game.EmulatorId].ApplicationPath);
						if (File.Exists(fileName))
						{
							var folder = Path.GetDirectoryName(fileName);
							if (folder != null)
							{
								Directory.SetCurrentDirectory(folder);
							}
							Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
						}
						else
						{
							App.MainViewModel?.ShowMessage(Properties.Strings.ErrorEmulatorPathFileNotFound, null, true, 0.5f, 0.34f);
						}
					}
				}
			}
			else
			{
				Telemetry.TrialPopupShown("OpenEmulator");

				App.MainViewModel.ShowTrialRestrictionPopup();
			}
		}
	}
}
