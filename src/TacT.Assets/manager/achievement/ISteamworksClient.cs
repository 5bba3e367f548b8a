/// <summary>
/// A behaviour that uses Steam (Steamworks.Interface): told when Steam is up and when it goes down.
/// </summary>
public interface ISteamworksClient
{
	void onSteamworksInit();
	void onSteamworksCleanup();
}
