/*
 * Networked bullet that moves forward along its local z axis each frame and destroys itself after
 * five seconds. Its damage and speed come from the owner's boat level in growingData, read at
 * Start.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float speed;
    public BoltEntity owner;
    public bool isSkillBullet;
    public int damage;
    public Radar radar;
    public GameObject onHitVFX;

    private PlayerBehavior pb;
    
    public void Start()
    {
        pb = owner.GetComponent<PlayerBehavior>();
        damage = SetBulletDamage(!isSkillBullet ? 
            pb.growingData.BoatGrowth[pb.state.PlayerInfo.BoatLevel].Damage : damage);

        if(isSkillBullet)
            Debug.Log($"<color=red>DAMAGE: {damage} </color>");

        speed = pb.growingData.BoatGrowth[pb.state.PlayerInfo.BoatLevel].bulletSpeed;
        Destroy(gameObject, 5f);
    }

    int SetBulletDamage(int dmg)
    {
        if (isSkillBullet)
        {
            Debug.Log($"Calc info: Base Dmg {dmg} CurrLevel {pb.state.PlayerInfo.BoatLevel + 1}");
        }
        // Skill bullets multiply their preset damage by level plus one, so 10 at level 2 gives 30.
        // Normal bullets use the table damage unchanged.
        return isSkillBullet ? dmg * (pb.state.PlayerInfo.BoatLevel + 1) : dmg;
    }

    public void Update()
    {
        transform.Translate(0, 0, speed * BoltNetwork.frameDeltaTime);
    }
}
