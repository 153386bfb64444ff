/*
 * Prism module for division configuration. Initialize logs at debug level and registers
 * ConfigureDivisionView in Unity as a named object type, which is how region navigation resolves a
 * view by name.
 */
using Prism.Logging;
using Prism.Modularity;
using Unity;

namespace VBECS.Module.ConfigureDivisions
{
    [Module(ModuleName = "VBECS.Module.ConfigureDivisions")]
    public class ConfigureDivisionsModule : IModule
    {
        private readonly IUnityContainer _container;
        private readonly ILoggerFacade _logger;

        public ConfigureDivisionsModule(IUnityContainer container, ILoggerFacade logger)
        {
            _container = container;
            _logger = logger;
        }

        /// <summary>
        /// The page is reached from a user's divisional access (010) by the name "ConfigureDivisionView".
        /// </summary>
        public void Initialize()
        {
            _logger.Log("Initialize: Configure VBECS.Module.ConfigureDivisions Module", Category.Debug, Priority.Low);
            // The registration name must match the navigation target string exactly.
            _container.RegisterType<object, Views.ConfigureDivisionView>("ConfigureDivisionView");
        }
    }
}
