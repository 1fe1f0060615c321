/*
 * Reads this assembly's version by reflection once, at first use, and keeps it as a string.
 */
using System.Reflection;

namespace Platform.Sdk
{
    public static class ClientSdkVersion
    {
        public static readonly string AssemblyVersion = Assembly
            .GetAssembly(typeof(ClientSdkVersion))
            .GetName()
            .Version
            .ToString();
    }
}
