namespace renrelio.vbecs.UI.Resources.Resources
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Texts shared by the administration modules (Messages.resx).
    /// </summary>
    public class Messages
    {
        private static ResourceManager resourceMan;

        public static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("renrelio.vbecs.UI.Resources.Resources.Messages", typeof(Messages).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string AdminEmptyEmailErrorMessage => ResourceManager.GetString("AdminEmptyEmailErrorMessage", Culture);

        public static string EmailFormatErrorMessage => ResourceManager.GetString("EmailFormatErrorMessage", Culture);

        public static string PendingOperationsWarning => ResourceManager.GetString("PendingOperationsWarning", Culture);

        public static string UncompletedOperationsWarning => ResourceManager.GetString("UncompletedOperationsWarning", Culture);
    }
}
