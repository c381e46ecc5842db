// The images of the SolvoTro screens, read from the embedded SolvoTro.Properties.Resources.resources (Resources.resx beside this file).
namespace SolvoTro.Properties
{
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;
		private static global::System.Globalization.CultureInfo resourceCulture;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new global::System.Resources.ResourceManager("SolvoTro.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static global::System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static System.Drawing.Bitmap CustomizeCols
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("CustomizeCols", resourceCulture); }
		}
	}
}
