/*
 * Pairs a player's Bolt entity with its connection and spawns it, giving control to the host for
 * its own player or to the owning client.
 */
using Bolt;
using UnityEngine;

public class PlayerObject
{
    public BoltEntity character;
    public BoltConnection connection; 
    public Vector3 startPos;
    
    /// <summary>
    /// A null connection marks the host's own player.
    /// </summary>
    public bool IsServer { get { return connection == null; } }
    public bool IsClient { get { return connection != null; } }

    public void Spawn(Vector3 pos, bool isBot, SkinToken skinToken)
    {
        // An existing character is reused, so a repeat call only reapplies control and naming.
        if (!character)
        {
            character = BoltNetwork.Instantiate(BoltPrefabs.Player, skinToken, pos, Quaternion.identity);
        }

        // Bots get neither TakeControl nor AssignControl.
        if (IsServer && !isBot)
        {
            character.TakeControl();
        }
        else if (IsClient && !isBot)
        {
            character.AssignControl(connection);
        }

        if (isBot)
        {
            character.gameObject.name += "_Bot";
        }
    }
}
