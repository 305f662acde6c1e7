/*
 * Presents one input action's controller bindings as a list of binding and hold-binding pairs,
 * mirrored into Root.DataManager.InputBindings. RunLoad copies this action's shared entries into
 * the local list. ClearBindings and AddBindingPair edit that list, and then CommitBindings
 * rewrites the shared entries to match it. Load and save are fixed private methods rather than
 * caller delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
  public class OptionsControllerBindingItem
    : IOptionsItem
  {
    private readonly List<ControllerBindingPair> m_Pairs;
    private bool m_RequiresPremium;
    private readonly Action<OptionsControllerBindingItem> m_LoadAction;
        private readonly Action<OptionsControllerBindingItem> m_SaveAction;
        private readonly string m_Name;
        private readonly InputAction m_InputAction;

        public bool RequiresPremium
    {
      get => m_RequiresPremium;
      protected set => m_RequiresPremium = value;
    }

    public OptionsControllerBindingItem(string name, InputAction inputAction)
    {
      m_Name = name;
      m_InputAction = inputAction;
      m_Pairs = new List<ControllerBindingPair>();
      m_SaveAction = RunSave;
      m_LoadAction = RunLoad;
      // Called directly because no load delegate is supplied. RunLoad ignores its item argument.
      RunLoad(this);
    }

    public Action<OptionsControllerBindingItem> LoadAction => m_LoadAction;

    public Action<OptionsControllerBindingItem> SaveAction => m_SaveAction;

    public string Name => m_Name;

    public InputAction InputAction => m_InputAction;

    public string Text
    {
      get
      {
        // With no pairs, the text is the localized none label rather than an empty string.
        if (m_Pairs.Count == 0)
          return Strings.LabelNone;
        StringBuilder stringBuilder = new StringBuilder();
        bool flag = false;
        foreach (ControllerBindingPair pair in m_Pairs)
        {
          switch (flag)
          {
            case true:
              stringBuilder.Append(", ");
              break;
          }
          // Uses ControllerBindingPair's ToString and puts a comma and space between pairs, in
          // list order.
          stringBuilder.Append(pair);
          flag = true;
        }
        return stringBuilder.ToString();
      }
    }

    public void Reload() => LoadAction.Invoke(this);

    public void ClearBindings()
    {
      m_Pairs.Clear();
      CommitBindings();
    }

    public void AddBindingPair(
      ControllerBinding binding,
      ControllerBinding holdBinding)
    {
      // A pair matching an existing one in both binding and hold binding is ignored, so duplicates
      // never enter the list or trigger a commit.
      if (m_Pairs.Any<ControllerBindingPair>(bindingPair => bindingPair.Binding == binding && bindingPair.HoldBinding == holdBinding))
        return;
      m_Pairs.Add(new ControllerBindingPair(binding, holdBinding));
      CommitBindings();
    }

    private void CommitBindings()
    {
      // Keys are copied with ToList before removal, so the dictionary is not changed while the
      // query enumerates it. Every entry for this action is removed, not only the loaded ones.
      foreach (string key in Root.DataManager.InputBindings.Where<KeyValuePair<string, InputBinding>>(p => p.Value.InputAction == InputAction).Select<KeyValuePair<string, InputBinding>, string>(p => p.Key).ToList<string>())
      {
        InputBinding inputBinding;
        Root.DataManager.InputBindings.TryRemove(key, out inputBinding);
      }
      // Each pair gets a new Guid key, so re-committing the same pairs replaces their keys instead
      // of reusing them.
      foreach (ControllerBindingPair pair in m_Pairs)
        Root.DataManager.InputBindings.TryAdd(Guid.NewGuid().ToString(), new InputBinding(InputAction, pair.HoldBinding, pair.Binding));
    }

    private void RunLoad(OptionsControllerBindingItem item)
    {
      m_Pairs.Clear();
      foreach (InputBinding inputBinding in Root.DataManager.InputBindings.Values.Where<InputBinding>(bi => bi.InputAction == InputAction))
        m_Pairs.Add(new ControllerBindingPair(inputBinding.ControllerBinding, inputBinding.ControllerHoldBinding));
    }

    private void RunSave(OptionsControllerBindingItem item) => CommitBindings();
  }
}
