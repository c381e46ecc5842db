using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace GaldaBex.Util
{
	/// <summary>Helpers of the report designer.</summary>
	public static class AppUtils
	{
		/// <summary>
		/// The image embedded in the assembly under a resource name ending with name (any
		/// namespace, case ignored); null when there is none or it is not an image.
		/// </summary>
		public static Image LoadResourceImage(Assembly assembly, string name)
		{
			foreach (string resource in assembly.GetManifestResourceNames())
			{
				if (resource.Equals(name, StringComparison.OrdinalIgnoreCase)
					|| resource.EndsWith("." + name, StringComparison.OrdinalIgnoreCase))
				{
					try
					{
						using (Stream stream = assembly.GetManifestResourceStream(resource))
						{
							// The bitmap is copied so it does not depend on the closed stream.
							using (Image image = Image.FromStream(stream))
								return new Bitmap(image);
						}
					}
					catch (ArgumentException)
					{
						return null;
					}
				}
			}
			return null;
		}
	}
}
