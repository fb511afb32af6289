/*
 * Spawns a death effect when a player's collider enters this trigger: the shark effect for sharks
 * and the boat effect for boats that are not disabled, at this object's pose.
 */
using UnityEngine;

public class OnDeathEvent : MonoBehaviour
{
    public GameObject sharkDeathVFX;
    public GameObject boatDeathVFX;
    private void OnTriggerEnter(Collider other)
    {
        // Radar colliders are skipped so they never spawn an effect.
        if (other.GetComponent<Radar>())
        {
            return;
        }

        PlayerBehavior playerBehavior = other.GetComponentInParent<PlayerBehavior>();

        if (playerBehavior != null && playerBehavior.state.PlayerInfo.IsShark)
        {
            if (sharkDeathVFX != null)
            {
                Instantiate(sharkDeathVFX, transform.position, transform.rotation);
            }
        }
        else if (playerBehavior != null && !playerBehavior.state.PlayerInfo.IsDisabled)
        {
            if (boatDeathVFX != null)
            {
                Instantiate(boatDeathVFX, transform.position, transform.rotation);
            }
        }
    }
}
