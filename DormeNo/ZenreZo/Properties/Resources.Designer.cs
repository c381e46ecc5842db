using System.Drawing;

namespace ZenreZo.Properties
{
    /// <summary>
    /// The add-in's images. The pictures themselves are not in the repository: each is a blank
    /// placeholder of the size its name gives.
    /// </summary>
    internal class Resources
    {
        private static Bitmap Placeholder(int width, int height)
        {
            return new Bitmap(width, height);
        }

        internal static Bitmap icons8_attach_30 { get { return Placeholder(30, 30); } }
        internal static Bitmap icons8_plus_30 { get { return Placeholder(30, 30); } }
        internal static Bitmap icons8_delete_30 { get { return Placeholder(30, 30); } }
        internal static Bitmap icons8_delete_48 { get { return Placeholder(48, 48); } }
        internal static Bitmap icons8_us_dollar_30 { get { return Placeholder(30, 30); } }
        internal static Bitmap icons8_settings_30 { get { return Placeholder(30, 30); } }
        internal static Bitmap CBLogo_250 { get { return Placeholder(250, 250); } }
    }
}
