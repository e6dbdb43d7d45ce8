using Unity.Collections;
using Unity.Netcode;

/// <summary>
/// Shared match state: whose turn it is (a client id) and the four players' names.
/// </summary>
public class NetworkDataHandler : NetworkBehaviour
{
    public static NetworkDataHandler Instance { get; private set; }

    public NetworkVariable<int> playerTurn = new NetworkVariable<int>(0);
    public NetworkVariable<FixedString32Bytes> P1_Name = new NetworkVariable<FixedString32Bytes>();
    public NetworkVariable<FixedString32Bytes> P2_Name = new NetworkVariable<FixedString32Bytes>();
    public NetworkVariable<FixedString32Bytes> P3_Name = new NetworkVariable<FixedString32Bytes>();
    public NetworkVariable<FixedString32Bytes> P4_Name = new NetworkVariable<FixedString32Bytes>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    [ServerRpc(RequireOwnership = false)]
    public void P1_Name_ServerRpc(string playerName)
    {
        P1_Name.Value = playerName;
    }

    [ServerRpc(RequireOwnership = false)]
    public void P2_Name_ServerRpc(string playerName)
    {
        P2_Name.Value = playerName;
    }

    [ServerRpc(RequireOwnership = false)]
    public void P3_Name_ServerRpc(string playerName)
    {
        P3_Name.Value = playerName;
    }

    [ServerRpc(RequireOwnership = false)]
    public void P4_Name_ServerRpc(string playerName)
    {
        P4_Name.Value = playerName;
    }

    /// <summary>
    /// Passes the turn from clientId to the next connected client, wrapping round to the first.
    /// With one player the turn stays.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void PlayerTurn_ServerRpc(int clientId)
    {
        var ids = NetworkManager.Singleton.ConnectedClientsIds;
        for (int i = 0; i < ids.Count; i++)
        {
            if (ids[i] == (ulong)clientId)
            {
                playerTurn.Value = (int)ids[(i + 1) % ids.Count];
                return;
            }
        }
    }
}
