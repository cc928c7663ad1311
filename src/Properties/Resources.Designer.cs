namespace Welravo.JalreTec.ManagementConsole.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Welravo.JalreTec.ManagementConsole.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The small loading animation; a blank placeholder, as the art is missing.
        /// </summary>
        internal static global::System.Drawing.Bitmap loader_small
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("loader_small"); }
        }
    }
}
