/*
 * Starts Bolt as a client as soon as this global behaviour starts. While Bolt is starting, it
 * registers RoomProtocolToken. On every session list update, it logs each Photon room with its
 * player count, the game's room size, host name and token status.
 */
using Bolt;
using UdpKit;
using UnityEngine;

[BoltGlobalBehaviour("SessionPoller")]
public class SessionPoller : GlobalEventListener {

    void Start() {
        Debug.Log("Starting client");
        BoltLauncher.StartClient();
    }

    public override void BoltStartBegin() {
        Debug.Log("Registering token");
        // Registering during startup lets session tokens be read back as RoomProtocolToken in
        // SessionListUpdated.
        BoltNetwork.RegisterTokenClass<RoomProtocolToken>();
    }

    public override void SessionListUpdated(Map<System.Guid, UdpSession> sessionList) {
        Debug.Log("Rooms available: " + BoltNetwork.SessionList.Count + " at " + System.DateTime.UtcNow);

        // This loop reads BoltNetwork.SessionList, not the sessionList argument.
        foreach (var session in BoltNetwork.SessionList)
        {
            if(session.Value.Source != UdpSessionSource.Photon) {
                Debug.LogWarning("Not a photon session");
                continue;
            }
            var photonSession = session.Value as UdpKit.Platform.Photon.PhotonSession;

            // The cast gives null when there is no token or it is of another type, and status is
            // then logged as empty.
            var token = BoltUtils.GetProtocolToken(photonSession) as RoomProtocolToken;
            Debug.Log("Token null? - " + (token == null));

            // The capacity is the game's room size, not read from the session.
            Debug.Log(string.Format("Room: {0} / {1} - Name: {2} - Available: {3}", 
                photonSession.ConnectionsCurrent, 
                Matchmaking.MaxPlayers, 
                photonSession.HostName,
                token == null ? null : token.status));
        }
    }
}
