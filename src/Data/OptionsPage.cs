/*
 * Groups option items under a page name. Reload asks each item to reload in list order, and
 * callers add items through the exposed mutable list.
 */
using System.Collections.Generic;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
  public class OptionsPage
  {
    private readonly string m_Name;
    private readonly List<IOptionsItem> m_MenuItems;

    public OptionsPage(string name)
    {
      m_Name = name;
      m_MenuItems = new List<IOptionsItem>();
    }

    public void Reload()
    {
      foreach (IOptionsItem menuItem in MenuItems)
        menuItem.Reload();
    }

    public string Name => m_Name;

    public List<IOptionsItem> MenuItems => m_MenuItems;
    }
}
