using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

// The FilterProperties switch is built into the standard design view rendering system so we can't
// filter what values are shown in the Properties window and force it to show only the columns we
// want unless we override the standard Designer System Services.

namespace WelnoDex
{
	/// <summary>
	/// Replaces the designer's type descriptor filter service; any previously registered service
	/// passed in still runs first, so its filtering is kept.
	/// </summary>
	public class DesignerFilterService : ITypeDescriptorFilterService
	{
		public ITypeDescriptorFilterService oldService;
		
		public DesignerFilterService()
		{
		}
		
		public DesignerFilterService(ITypeDescriptorFilterService oldService_)
		{
			oldService = oldService_;
		}

		public bool FilterAttributes(IComponent component, IDictionary attributes)
		{
			if (oldService != null)
			{
				oldService.FilterAttributes(component, attributes);
			}
			// Returning true lets the designer cache the filtered result for this component.
			return true;
		}

		public bool FilterEvents(IComponent component, IDictionary events)
		{
			if (oldService != null)
			{
				oldService.FilterEvents(component, events);
			}
			return true;
		}

		public bool FilterProperties(IComponent component, IDictionary properties)
		{
			if (oldService != null)
			{
				oldService.FilterProperties(component, properties);
			}
			// Gather the browsable properties so that all but Size and BackColor can be removed from the Properties window.
			ArrayList propList = new ArrayList(properties.Count);
			// Only the root form is trimmed; other components keep their full property list.
			if (component is RootControl)
			{
				foreach (DictionaryEntry de in properties)
				{
					if (((PropertyDescriptor)de.Value).IsBrowsable)
						propList.Add(de.Key);
				}
                // Keys are removed from a separate list because removing entries while enumerating
                // the dictionary would invalidate the enumerator.
                foreach (string propName in propList)
                {
                    // Non-browsable properties are left in place, since only browsable ones were
                    // collected.
                    if (propName != "Size" && propName != "BackColor")
                        properties.Remove(propName);
                }
			}			
			return true;
		}

	}
}
