namespace ScreenBlocker.Properties
{
    using System.Drawing;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("ScreenBlocker.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Icon icon
        {
            get { return (Icon)ResourceManager.GetObject("icon"); }
        }

        internal static Icon icon_inactive
        {
            get { return (Icon)ResourceManager.GetObject("icon_inactive"); }
        }
    }
}
