/*
 * View contract that exchanges item type option lists with its caller.
 */
using System.Collections.Generic;
using MesaUtilitiesBase;
using Mesa;

namespace MesaUI
{
    /// <summary>
    /// Relationship Tabs options interface
    /// </summary>
    public interface IRelTabsCustomizeView
    {
        void LoadOptions(List<ItemTypeOption> options);

        /// <summary>
        /// Returns nothing, so any results can only come back through the caller's list.
        /// </summary>
        void GetOptionList(List<ItemTypeOption> options);
    }
}
