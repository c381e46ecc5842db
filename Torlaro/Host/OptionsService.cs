using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms.Design;

namespace Host
{
	/// <summary>
	/// Designer options of the design surfaces: an 8-pixel grid that is shown and snapped to.
	/// </summary>
	public class OptionsService : DesignerOptionService
	{
		protected override void PopulateOptionCollection(DesignerOptionCollection options)
		{
			if (options.Parent != null) return;
			DesignerOptions designerOptions = new DesignerOptions();
			designerOptions.GridSize = new Size(8, 8);
			designerOptions.ShowGrid = true;
			designerOptions.SnapToGrid = true;
			designerOptions.UseSnapLines = false;
			DesignerOptionCollection designer = CreateOptionCollection(options, "WindowsFormsDesigner", null);
			CreateOptionCollection(designer, "General", designerOptions);
		}
	}
}
