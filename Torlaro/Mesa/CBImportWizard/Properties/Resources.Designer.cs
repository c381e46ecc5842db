// The import wizard's texts and images, read from the embedded Mesa.CBImportWizard.Properties.Resources.resources (Resources.resx beside this file).
namespace Mesa.CBImportWizard.Properties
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
					resourceMan = new global::System.Resources.ResourceManager("Mesa.CBImportWizard.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static global::System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string S_ImportAllRecords
		{
			get { return ResourceManager.GetString("S_ImportAllRecords", resourceCulture); }
		}

		internal static string S_ImportExistingOnly
		{
			get { return ResourceManager.GetString("S_ImportExistingOnly", resourceCulture); }
		}

		internal static string S_ImportNewOnly
		{
			get { return ResourceManager.GetString("S_ImportNewOnly", resourceCulture); }
		}

		internal static string S_PreMergeImportNewOnly
		{
			get { return ResourceManager.GetString("S_PreMergeImportNewOnly", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ok_16
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ok_16", resourceCulture); }
		}

		internal static System.Drawing.Bitmap close_b_16
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("close_b_16", resourceCulture); }
		}
	}
}
