// Stand-in plumbing: clears the static state of the plug-in stand-ins (Steam, XInput, RAIN) when the driver resets.
namespace StandIn
{
    internal static class PluginStatics
    {
        internal static void Reset()
        {
            Facepunch.Steamworks.Client.ResetStatics();
            XInputDotNetPure.Imports.ResetStatics();
            RAIN.Navigation.NavigationManager.ResetStatics();
        }
    }
}
