using Platform.Sdk.Models;

namespace Platform.Sdk
{
    /// <summary>
    /// Called with the error of a failed platform call; without one, the call throws a PlatformException.
    /// </summary>
    public delegate void ErrorHandler(ErrorResponse error);
}
