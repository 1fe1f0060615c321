/*
 * Client writes missing-handler notes to Log and handler failures to Error.
 */
namespace Platform.Sdk
{
    public interface IClientLogger
    {
        void Log(string message);
        void Error(string message);
    }
}
