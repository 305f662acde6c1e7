/*
 * Wraps one boolean setting whose storage is handled by caller delegates. The load delegate is
 * expected to push the stored value into Value, and every real change to Value calls the save
 * delegate.
 */
using System;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
  public class OptionsCheckBoxItem
    : IOptionsItem
  {
    private bool m_RequiresPremium;
    private bool m_Value;
    private readonly Action<OptionsCheckBoxItem> m_LoadAction;
        private readonly bool _playDefaultSound;
        private readonly string m_Name;
        private readonly Action<OptionsCheckBoxItem> _SaveAction;
        private readonly Func<bool> m_GetOriginalValueFunction;

        public bool RequiresPremium
    {
      get => m_RequiresPremium;
      protected set => m_RequiresPremium = value;
    }

    public OptionsCheckBoxItem(
      string name,
      Action<OptionsCheckBoxItem> saveAction,
      Action<OptionsCheckBoxItem> loadAction,
      Func<bool> getOriginalValueFunction = null,
      bool playDefaultSound = true,
      bool requiresPremium = false)
    {
      _playDefaultSound = playDefaultSound;
      m_Name = name;
      _SaveAction = saveAction;
      m_LoadAction = loadAction;
      m_GetOriginalValueFunction = getOriginalValueFunction;
      // Load runs before RequiresPremium is assigned, so the load delegate sees false there. The
      // save delegate is already set, so loading true into the initial false also saves.
      loadAction.Invoke(this);
      RequiresPremium = requiresPremium;
    }

    public void Reload() => LoadAction.Invoke(this);

    public Action<OptionsCheckBoxItem> LoadAction => m_LoadAction;

    public bool PlayDefaultSound => _playDefaultSound;

    public string Name => m_Name;

    public bool Value
    {
      get => m_Value;
      set
      {
        // Equal assignments return early, so a reload that finds the same value does not save
        // again.
        if (m_Value == value)
          return;
        m_Value = value;
        SaveAction.Invoke(this);
      }
    }

    public Action<OptionsCheckBoxItem> SaveAction => _SaveAction;

    public Func<bool> GetOriginalValueFunction => m_GetOriginalValueFunction;
  }
}
