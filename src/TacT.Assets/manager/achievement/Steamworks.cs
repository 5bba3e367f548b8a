using System.Collections.Generic;
using UnityEngine;
using ManagedSteam;

/// <summary>
/// The game's access to Steam (ManagedSteam): starts Steam when it wakes up and shuts it down when it goes away,
/// and tells its clients. Steamworks.Interface is null while Steam is not running.
/// </summary>
public class Steamworks : MonoBehaviour
{
	private static readonly List<ISteamworksClient> m_clients = new List<ISteamworksClient>();

	public static Steam Interface { get; private set; }

	/// <summary>The client hears of Steam now if it is running, else when it starts.</summary>
	public static void registerClient(ISteamworksClient _client)
	{
		m_clients.Add(_client);
		if (Interface != null) _client.onSteamworksInit();
	}

	protected void Awake()
	{
		Interface = Steam.Initialize();
		if (Interface == null)
		{
			Debug.LogWarning("Steam is not running");
			return;
		}

		foreach (ISteamworksClient client in m_clients)
		{
			client.onSteamworksInit();
		}
	}

	protected void OnDestroy()
	{
		if (Interface == null) return;

		foreach (ISteamworksClient client in m_clients)
		{
			client.onSteamworksCleanup();
		}
		m_clients.Clear();

		Steam.Shutdown();
		Interface = null;
	}
}
