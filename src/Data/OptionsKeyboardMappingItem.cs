/*
 * Holds up to four keyboard keys for one named setting as integer codes, loaded and saved through
 * caller delegates. The values can only be changed together through SetAllValues, which then saves
 * once. Text renders the non-zero codes as WPF Key names. Multiple is only stored for callers.
 */
using System;
using System.Text;
using System.Windows.Input;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
  public class OptionsKeyboardMappingItem
    : IOptionsItem
  {
    private bool m_RequiresPremium;
    private readonly bool m_Multiple;
    private readonly Action<OptionsKeyboardMappingItem> m_LoadAction;
        private readonly string m_Name;
        private int m_Value1;
        private int m_Value2;
        private int m_Value3;
        private int m_Value4;
        private readonly Action<OptionsKeyboardMappingItem> m_SaveAction;

        public bool RequiresPremium
    {
      get => m_RequiresPremium;
      protected set => m_RequiresPremium = value;
    }

    public OptionsKeyboardMappingItem(
      string name,
      Action<OptionsKeyboardMappingItem> saveAction,
      Action<OptionsKeyboardMappingItem> loadAction,
      bool multiple = true)
    {
      m_Multiple = multiple;
      m_Name = name;
      m_SaveAction = saveAction;
      m_LoadAction = loadAction;
      // Loading runs last. Because the value setters are private, the load delegate must use
      // SetAllValues, which also calls the save delegate.
      loadAction.Invoke(this);
    }

    public void Reload() => LoadAction.Invoke(this);

    public void SetAllValues(int v1, int v2, int v3, int v4)
    {
      // All four slots are assigned before saving, so the save delegate sees a complete set.
      // Unchanged values are not checked.
      Value1 = v1;
      Value2 = v2;
      Value3 = v3;
      Value4 = v4;
      SaveAction.Invoke(this);
    }

    public bool Multiple => m_Multiple;

    public Action<OptionsKeyboardMappingItem> LoadAction => m_LoadAction;

    public string Name => m_Name;

    public int Value1
    {
      get => m_Value1;
      private set => m_Value1 = value;
    }

    public int Value2
    {
      get => m_Value2;
      private set => m_Value2 = value;
    }

    public int Value3
    {
      get => m_Value3;
      private set => m_Value3 = value;
    }

    public int Value4
    {
      get => m_Value4;
      private set => m_Value4 = value;
    }

    public string Text
    {
      get
      {
        // Zero marks an empty slot. Other codes are cast to Key, so a code with no named member
        // prints as its number.
        string str1 = Value1 == 0 ? null : ((Key) Value1).ToString();
        string str2 = Value2 == 0 ? null : ((Key) Value2).ToString();
        string str3 = Value3 == 0 ? null : ((Key) Value3).ToString();
        string key = Value4 == 0 ? null : ((Key) Value4).ToString();
        // Tracks whether anything has been written, so separators appear only between present
        // keys. Keys in slots 1 and 3 give "first, third", and all zeros give an empty string.
        bool flag = false;
        StringBuilder stringBuilder = new StringBuilder();
        if (!string.IsNullOrEmpty(str1))
        {
          stringBuilder.Append(str1);
          flag = true;
        }
        if (!string.IsNullOrEmpty(str2))
        {
          if (flag)
            stringBuilder.Append(", ");
          stringBuilder.Append(str2);
          flag = true;
        }
        if (!string.IsNullOrEmpty(str3))
        {
          if (flag)
            stringBuilder.Append(", ");
          stringBuilder.Append(str3);
          flag = true;
        }
        if (!string.IsNullOrEmpty(key))
        {
          if (flag)
            stringBuilder.Append(", ");
          stringBuilder.Append(key);
        }
        return stringBuilder.ToString();
      }
    }

    public Action<OptionsKeyboardMappingItem> SaveAction => m_SaveAction;
  }
}
