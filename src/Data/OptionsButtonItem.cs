/*
 * Holds a named options entry with no stored value. Its behaviour is entirely the caller's press
 * delegate, which receives this item and a menu view model. Reload therefore has nothing to
 * refresh.
 */
using System;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
  public class OptionsButtonItem
    : IOptionsItem
  {
    private bool m_RequiresPremium;
    private string m_Name;
    private readonly Action<OptionsButtonItem, OptionsButtonMenuItemViewModel> m_PressAction;

    public bool RequiresPremium
    {
      get => m_RequiresPremium;
      protected set => m_RequiresPremium = value;
    }

    public OptionsButtonItem(
      string name,
      Action<OptionsButtonItem, OptionsButtonMenuItemViewModel> pressAction,
      bool requiresPremium = false)
    {
      Name = name;
      m_PressAction = pressAction;
      RequiresPremium = requiresPremium;
    }

    public void Reload()
    {
    }

    public string Name
    {
      get => m_Name;
      set => m_Name = value;
    }

    /// <summary>
    /// This class never invokes the delegate; callers run it with the view model. A null passed to
    /// the constructor is returned unchanged.
    /// </summary>
    public Action<OptionsButtonItem, OptionsButtonMenuItemViewModel> PressAction => m_PressAction;
  }
}
