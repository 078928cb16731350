using System.Drawing;

namespace FreeUploaderForFacebook.Properties
{
    /// <summary>
    /// The program's embedded resources; MainIcon.ico is a blank placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Icon MainIcon
        {
            get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("FreeUploaderForFacebook.Properties.MainIcon.ico")); }
        }
    }
}
