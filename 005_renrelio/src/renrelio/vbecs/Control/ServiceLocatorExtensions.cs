using CommonServiceLocator;

namespace renrelio.vbecs.Control
{
    /// <summary>
    /// Prism 6's TryResolve: the instance, or null when the locator cannot supply one.
    /// </summary>
    public static class ServiceLocatorExtensions
    {
        public static T TryResolve<T>(this IServiceLocator locator) where T : class
        {
            try
            {
                return locator.GetInstance<T>();
            }
            catch (ActivationException)
            {
                return null;
            }
        }
    }
}
