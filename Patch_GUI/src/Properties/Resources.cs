/*
 * Reads the embedded background picture, stored as bytes under BackgroundImage, from the
 * assembly's Resources table.
 */
using System.Drawing;
using System.IO;
using System.Resources;

namespace Patch_GUI.Properties
{
    /// <summary>
    /// The pictures of Resources.resx.
    /// </summary>
    internal static class Resources
    {
        static readonly ResourceManager resource_manager = new ResourceManager("Patch_GUI.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap BackgroundImage {
            // Each read makes a new Bitmap over its own memory stream; nothing is cached.
            get { return new Bitmap(new MemoryStream((byte[])resource_manager.GetObject("BackgroundImage"))); }
        }
    }
}
