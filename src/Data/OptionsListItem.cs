/*
 * Holds one string key chosen from a key-to-label dictionary returned by a delegate, with load and
 * save delegates as in the other items. Next and Previous fetch the dictionary again and step
 * through its keys in sorted order, wrapping at the ends. Text looks up the current key in the
 * dictionary saved by the constructor or the last step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
  public class OptionsListItem
    : IOptionsItem
  {
    private readonly Func<Dictionary<string, string>> m_GetValues;
    private string m_Value;
    private Dictionary<string, string> m_Values;
    private bool m_RequiresPremium;
    private readonly Action<OptionsListItem> m_LoadAction;
        private readonly bool _playDefaultSound;
        private readonly string m_Name;
        private readonly Action<OptionsListItem> m_SaveAction;
        private readonly Func<string> m_GetOriginalValueFunction;

        public bool RequiresPremium
    {
      get => m_RequiresPremium;
      protected set => m_RequiresPremium = value;
    }

    /// <summary>
    /// Calls the delegate on every read and falls back to an empty dictionary when there is no
    /// delegate or it returns null. It does not update m_Values.
    /// </summary>
    public IReadOnlyDictionary<string, string> Values =>
      this.m_GetValues?.Invoke() ?? new Dictionary<string, string>();

    public OptionsListItem(
      string name,
      Action<OptionsListItem> saveAction,
      Action<OptionsListItem> loadAction,
      Func<Dictionary<string, string>> getValues,
      Func<string> getOriginalValueFunction = null,
      bool playDefaultSound = true,
      bool requiresPremium = false)
    {
      _playDefaultSound = playDefaultSound;
      m_Name = name;
      m_SaveAction = saveAction;
      m_LoadAction = loadAction;
      m_GetOriginalValueFunction = getOriginalValueFunction;
      m_GetValues = getValues;
      // getValues is invoked twice and must not be null. The first enumerated key goes straight
      // into the field, so nothing is saved, and it stays null when there are no keys.
      m_Values = getValues();
      foreach (string key in getValues().Keys)
      {
        m_Value = key;
        break;
      }
      loadAction.Invoke(this);
      RequiresPremium = requiresPremium;
    }

    public void Reload() => LoadAction.Invoke(this);

    public Action<OptionsListItem> LoadAction => m_LoadAction;

    public bool PlayDefaultSound => _playDefaultSound;

    public string Name => m_Name;

    public string Value
    {
      get => m_Value;
      set
      {
        // Only a different value is stored and saved; null to null does nothing.
        if (!(m_Value != value))
          return;
        m_Value = value;
        SaveAction.Invoke(this);
      }
    }

    /// <summary>
    /// Reads the saved m_Values, so a key found only in a newer dictionary yields null.
    /// </summary>
    public string Text =>
      string.IsNullOrEmpty(Value) || !m_Values.ContainsKey(Value) ? null : m_Values[Value];

    private Action<OptionsListItem> SaveAction => m_SaveAction;

    public Func<string> GetOriginalValueFunction => m_GetOriginalValueFunction;

    public void Next()
    {
      m_Values = m_GetValues();
      if (!string.IsNullOrEmpty(Value) && m_Values.ContainsKey(Value))
      {
        List<string> source = m_Values.Keys.ToList<string>();
        // Keys compare as integers when both parse, otherwise in current-culture string order, so
        // "2" sorts before "10".
        source.Sort((value1, value2) =>
        {
          int result1;
          int result2;
          return int.TryParse(value1, out result1) && int.TryParse(value2, out result2) ? result1.CompareTo(result2) : string.Compare(value1, value2, StringComparison.CurrentCulture);
        });
        int num = source.IndexOf(Value);
        // Stepping past the last key wraps to the first. With keys 1, 2 and 10, Value 10 becomes
        // 1.
        Value = source.Count > num + 1 ? source[num + 1] : source[0];
      }
      else if (m_Values.Count > 0)
      {
        // A missing or unknown current key resets to the first key in dictionary order, not sorted
        // order.
        foreach (string key in m_Values.Keys)
        {
          Value = key;
          break;
        }
      }
      else
        Value = null;
    }

    public void Previous()
    {
      this.m_Values = this.m_GetValues();
      if (!string.IsNullOrEmpty(this.Value) && this.m_Values.ContainsKey(this.Value))
      {
        List<string> source = this.m_Values.Keys.ToList<string>();
        source.Sort((value1, value2) =>
        {
          int result1;
          int result2;
          return int.TryParse(value1, out result1) && int.TryParse(value2, out result2) ? result1.CompareTo(result2) : string.Compare(value1, value2, StringComparison.CurrentCulture);
        });
        int num = source.IndexOf(this.Value);
        // Stepping before the first key wraps to the last. With keys 1, 2 and 10, Value 1 becomes
        // 10.
        this.Value = num > 0 ? source[num - 1] : source[source.Count - 1];
      }
      else if (this.m_Values.Count > 0)
      {
        using (Dictionary<string, string>.KeyCollection.Enumerator enumerator = this.m_Values.Keys.GetEnumerator())
        {
          if (!enumerator.MoveNext())
            return;
          string current = enumerator.Current;
          this.Value = current;
        }
      }
      else
        this.Value = null;
    }
    }
}
