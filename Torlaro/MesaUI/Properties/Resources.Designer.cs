// The images of the MesaUI screens, read from the embedded MesaUI.Properties.Resources.resources (Resources.resx beside this file).
namespace MesaUI.Properties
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
					resourceMan = new global::System.Resources.ResourceManager("MesaUI.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static global::System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static System.Drawing.Bitmap Calendar32x32
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Calendar32x32", resourceCulture); }
		}

		internal static System.Drawing.Bitmap CreateNew
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("CreateNew", resourceCulture); }
		}

		internal static System.Drawing.Bitmap CustomizeCols
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("CustomizeCols", resourceCulture); }
		}

		internal static System.Drawing.Bitmap DefVals32x32
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("DefVals32x32", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Delete
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Delete", resourceCulture); }
		}

		internal static System.Drawing.Bitmap EmailNotifications32x32
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("EmailNotifications32x32", resourceCulture); }
		}

		internal static System.Drawing.Bitmap flower
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("flower", resourceCulture); }
		}

		internal static System.Drawing.Bitmap FromLinked
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("FromLinked", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Properties
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Properties", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Refresh
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Refresh", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Rollover32x32
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Rollover32x32", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Save
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Save", resourceCulture); }
		}

		internal static System.Drawing.Bitmap SelectAll
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("SelectAll", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Sound
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Sound", resourceCulture); }
		}

		internal static System.Drawing.Bitmap UnselectAll
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("UnselectAll", resourceCulture); }
		}
	}
}
