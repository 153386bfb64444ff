// Stands in for Prism (Prism.Logging), not served on NuGet.
namespace Prism.Logging
{
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    public enum Category
    {
        Debug,
        Exception
    }

    public enum Priority
    {
        High,
        Medium,
        Low
    }
}
