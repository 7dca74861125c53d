namespace brisaRia.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>The strings of Resources.resx.</summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("brisaRia.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string Error_Start_DifferentPort
        {
            get { return ResourceManager.GetString("Error_Start_DifferentPort", Culture); }
        }

        internal static string Error_Start_ExceptionOccurred
        {
            get { return ResourceManager.GetString("Error_Start_ExceptionOccurred", Culture); }
        }
    }
}
