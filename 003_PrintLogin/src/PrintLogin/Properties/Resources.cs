/*
 * Exposes two icons from the assembly's embedded resources through one ResourceManager, created on
 * first use and then reused.
 */
using System.Drawing;
using System.Resources;

namespace PrintLogin.Properties
{
    /// <summary>
    /// Resources.resx 的存取類別：工作列圖示及各語系的顯示名稱。
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // The base name must match the embedded resource; if an entry is missing,
                // GetObject returns null and so does the icon property.
                if (resourceMan == null)
                    resourceMan = new ResourceManager("PrintLogin.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static Icon logo2
        {
            get { return (Icon)ResourceManager.GetObject("logo2"); }
        }

        internal static Icon logo2_offline
        {
            get { return (Icon)ResourceManager.GetObject("logo2_offline"); }
        }
    }
}
