// Stand-in for Unity.Netcode and Unity.Collections: a network session inside this process, with no
// wire (a game's server is not rebuilt). A ServerRpc simply runs here, as it does on a host.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }

        /// <summary>Makes the pawn spawned for each client that connects; the host supplies it.</summary>
        public Func<GameObject> PlayerPrefab;
        public event Action OnClientStarted;
        public ulong LocalClientId { get; private set; }
        public IReadOnlyList<ulong> ConnectedClientsIds => clients;
        internal bool connected;
        readonly List<ulong> clients = new List<ulong>();
        readonly List<GameObject> pawns = new List<GameObject>();

        void Awake() => Singleton = this;

        /// <summary>Opens the session and connects this machine as client 0.</summary>
        public bool StartHost() => !connected && StartClient();

        /// <summary>
        /// Connects this machine as the next free id, opening the session when none is open. While
        /// this machine is connected already, it stands in for another machine joining.
        /// </summary>
        public bool StartClient()
        {
            var id = (ulong)clients.Count;
            clients.Add(id);
            bool local = !connected;
            if (local)
            {
                connected = true;
                LocalClientId = id;
            }
            var pawn = PlayerPrefab();
            pawns.Add(pawn);
            var behaviour = pawn.GetComponent<NetworkBehaviour>();
            behaviour.OwnerClientId = id;
            behaviour.OnNetworkSpawn();
            if (local) OnClientStarted?.Invoke();
            return true;
        }

        /// <summary>Destroys the pawns and closes the session.</summary>
        public void Shutdown()
        {
            foreach (var pawn in pawns) Destroy(pawn);
            pawns.Clear();
            clients.Clear();
            connected = false;
            LocalClientId = 0;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public ulong OwnerClientId { get; internal set; }
        public bool IsOwner => NetworkManager.Singleton != null && NetworkManager.Singleton.connected && OwnerClientId == NetworkManager.Singleton.LocalClientId;
        public virtual void OnNetworkSpawn() { }
    }

    public class NetworkVariable<T>
    {
        public T Value { get; set; }
        public NetworkVariable(T value = default) { Value = value; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }
}

namespace Unity.Collections
{
    public struct FixedString32Bytes
    {
        readonly string value;
        public FixedString32Bytes(string source) { value = source; }
        public static implicit operator FixedString32Bytes(string source) => new FixedString32Bytes(source);
        public override string ToString() => value ?? "";
    }
}
