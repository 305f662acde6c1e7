/*
 * Full-screen browser for all images of one game. Init gathers file paths for each image type in
 * ImageTypes order and raises ImagePath. The arrow keys step through the list, with Up and Down
 * acting as Left and Right. Enter and Escape both ask the main view-model to go back.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Plugins.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
	public class ImagesViewModel : ChildViewModelBase
	{
		private readonly MainViewModel m_MainViewModel;

		private readonly System.Collections.Generic.List<string> m_ImagePaths;

		private int m_Index;

		private ChildViewModelBase m_FromViewModel;

		public string ImagePath
		{
			get
			{
				// Returns null when the index is at or past the list's end, including when the
				// list is empty.
				if (m_ImagePaths.Count > m_Index)
				{
					return m_ImagePaths[m_Index];
				}
				return null;
			}
		}

		public ImagesViewModel(MainViewModel mainViewModel)
		{
			m_MainViewModel = mainViewModel;
			m_ImagePaths = new List<string>();
		}

		public void Init(Game game, ChildViewModelBase fromViewModel)
		{
			m_FromViewModel = fromViewModel;
			m_ImagePaths.Clear();
			// The order of the types sets the browse order.
			foreach (string list in ImageTypes.GetList())
			{
				m_ImagePaths.AddRange((IEnumerable<string>)game.GetImageFilePaths(list, false, false));
			}
			((PropertyChangedBase)this).NotifyOfPropertyChange<string>((Expression<Func<string>>)(() => ImagePath));
		}

		public override bool OnEnter()
		{
			return OnEscape();
		}

		public override bool OnEscape(bool held = false)
		{
			m_MainViewModel?.Back();
			return true;
		}

		public override bool OnUp(bool held, bool onlyUpPressed = false)
		{
			return OnLeft(held);
		}

		public override bool OnDown(bool held, bool onlyDownPressed = false)
		{
			return OnRight(held);
		}

		public override bool OnLeft(bool held, bool onlyLeftPressed = false)
		{
			if (m_Index > 0)
			{
				m_Index--;
				((PropertyChangedBase)this).NotifyOfPropertyChange<string>((Expression<Func<string>>)(() => ImagePath));
				return true;
			}
			// At the first image, a fresh press wraps to the last image, while a held key stops at
			// the edge and returns false. With no images, Math.Max keeps the index at 0.
			if (!held)
			{
				m_Index = Math.Max(m_ImagePaths.Count - 1, 0);
				((PropertyChangedBase)this).NotifyOfPropertyChange<string>((Expression<Func<string>>)(() => ImagePath));
				return true;
			}
			return false;
		}

		public override bool OnRight(bool held, bool onlyRightPressed = false)
		{
			// Also true for an empty list, where Count - 1 is -1, so an empty list never
			// increments.
			if (m_Index >= m_ImagePaths.Count - 1)
			{
				if (!held)
				{
					m_Index = 0;
					((PropertyChangedBase)this).NotifyOfPropertyChange<string>((Expression<Func<string>>)(() => ImagePath));
					return true;
				}
				return false;
			}
			m_Index++;
			((PropertyChangedBase)this).NotifyOfPropertyChange<string>((Expression<Func<string>>)(() => ImagePath));
			return true;
		}

		/// <summary>
		/// Page keys are not handled here and return false.
		/// </summary>
		public override bool OnPageDown()
		{
			return false;
		}

		public override bool OnPageUp()
		{
			return false;
		}
	}
}
