using System.Drawing;
using System.Resources;

namespace evdelix.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx. Every image is the same blank placeholder, since
    /// the program's art is missing.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("evdelix.Properties.Resources", typeof(Resources).Assembly));
        internal static Bitmap avatarImage => (Bitmap)ResourceManager.GetObject("avatarImage");
        internal static Bitmap backImage => (Bitmap)ResourceManager.GetObject("backImage");
        internal static Bitmap playImage => (Bitmap)ResourceManager.GetObject("playImage");
        internal static Bitmap playImageOn => (Bitmap)ResourceManager.GetObject("playImageOn");
        internal static Bitmap pauseImageOn => (Bitmap)ResourceManager.GetObject("pauseImageOn");
        internal static Bitmap stopImage => (Bitmap)ResourceManager.GetObject("stopImage");
        internal static Bitmap prevImage => (Bitmap)ResourceManager.GetObject("prevImage");
        internal static Bitmap nextImage => (Bitmap)ResourceManager.GetObject("nextImage");
        internal static Bitmap addFilesImage => (Bitmap)ResourceManager.GetObject("addFilesImage");
        internal static Bitmap addFilesImageOn => (Bitmap)ResourceManager.GetObject("addFilesImageOn");
        internal static Bitmap addFolderImage => (Bitmap)ResourceManager.GetObject("addFolderImage");
        internal static Bitmap addFolderImageOn => (Bitmap)ResourceManager.GetObject("addFolderImageOn");
        internal static Bitmap shuffleImage => (Bitmap)ResourceManager.GetObject("shuffleImage");
        internal static Bitmap shuffleImageOn => (Bitmap)ResourceManager.GetObject("shuffleImageOn");
        internal static Bitmap repeatImage => (Bitmap)ResourceManager.GetObject("repeatImage");
        internal static Bitmap repeatImageOn => (Bitmap)ResourceManager.GetObject("repeatImageOn");
        internal static Bitmap muteImage => (Bitmap)ResourceManager.GetObject("muteImage");
        internal static Bitmap muteImageOn => (Bitmap)ResourceManager.GetObject("muteImageOn");
    }
}
