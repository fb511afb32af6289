using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Radar : MonoBehaviour
{
    public GameObject enemyShark;

    [SerializeField] public GameObject[] bullet;
    [SerializeField] public GameObject[] shootPoints;
    [SerializeField] private GameObject heavyBullet;
    [SerializeField] private GameObject heavyMuzzleFireVFX;

    [SerializeField] private int botPickupRatio;
    [SerializeField] private int botPickupRatioDisplacement;

    public float waitTime = 1f;                       //time it waits before shooting again - want less than time it takes to get across OD
    [HideInInspector] public int evo = 1;

    public BoltEntity owner;

    public BotTarget botTarget;                      //struct to store how the radar weights what to target, radar will always be the one checking this
    private PlayerBehavior behavior;                //for tonnes of unity api it's impossible to have a player inherit from Entity behavior -

    [HideInInspector] public int botPickup;          //counter for ditches
    public List<BoltEntity> entitiesInsideBounds;    //list of all entities in the od - for removing the shark if it leaves.

    //radar is placed onto the player in it's entirety beacause boat transforms break the shit out of the targeting algorithm
    //all entities with a shark target in range are also added to a list to ensure that if a shark is destroyed when another is available
    //it correctly retargets
    //player behaviour takes care of just setting up the parameters of the radar depending on their state - on off shark - boat
    //and applies that to the attached radar component


    //accessors for the bullet prefabs and the shoot points
    public GameObject[] Bullet
    {
        get => bullet;
    }
    public GameObject[] ShootPoints
    {
        get => shootPoints;
    }
    public GameObject HeavyBullet
    {
        get => heavyBullet;
    }

    private void Start()
    {
        behavior = owner?.GetComponent<PlayerBehavior>();    //grabs the player behaviour
        StartCoroutine(ShootAtShark());                      //starts shooting at the shark - will only run when it has a shark.
        if (!owner.isControlled)
        {
            BotPickupCheck();                                //generates the location for bot pickup checks if bot
        }
    }

    //shoots at the shark
    private IEnumerator ShootAtShark()
    {
        int shootCount = 0;

        // Runs for the lifetime of the component; when there is no shark or the player is disabled
        // it only yields a frame, so it never spins without yielding.
        while (true)
        {
            //checks if there is a shark close && the player hasn't died
            if (enemyShark != null && !behavior.state.PlayerInfo.IsDisabled)
            {
                //for changing the shooting depending on the evolution level
                if (evo == 1)
                {
                    Fire(Bullet[0], enemyShark.transform, ShootPoints[0].transform.position);
                }
                else if (evo == 2)
                {
                    // At evo 2 shootCount alternates between 0 and 2, so Bullet and ShootPoints need
                    // at least three entries.
                    Fire(Bullet[shootCount], enemyShark.transform, ShootPoints[shootCount].transform.position);
                    if (shootCount == 0)                                   //moves from the first shot point to the third
                    {
                        shootCount += 2;
                    }
                    else
                    {
                        shootCount = 0;
                    }
                }

                else if (evo == 3)
                {
                    // At evo 3 shootCount alternates between 0 and 1.
                    Fire(Bullet[shootCount], enemyShark.transform, ShootPoints[shootCount].transform.position);
                    if (shootCount == 0)                                   //moves from the first shot point to the second
                    {
                        shootCount++;
                    }
                    else
                    {
                        shootCount = 0;
                    }
                }
                //waits for a time depending on evo - lower is faster
                yield return new WaitForSeconds(waitTime / evo);
            }
            yield return null;
        }
    }

    //checks the list of entities in bounds for a shark target and sets it to be the target of the boat
    public void CheckEntitiesInBounds()
    {
        if(entitiesInsideBounds != null)
        {
            // Every entity in the list must have a PlayerBehavior, or this throws; the first shark
            // found wins.
            var tgt = entitiesInsideBounds.FirstOrDefault(e => e.GetComponent<PlayerBehavior>().state.PlayerInfo.IsShark)?.gameObject;
            if (tgt != null)
            {
                enemyShark = tgt;
            }
        }
    }
    
    public bool HeavyShot()
    {
        // Heavy shots aim at whatever the off-screen pointer is tracking, not at the radar's own
        // shark.
        var target = GameObject.FindGameObjectWithTag("OffScreenPointer");
        if(target != null)
        {
            var tgt = target.GetComponent<UIGuidingArrow>().Target;
            if(tgt != null && !behavior.state.PlayerInfo.IsDisabled)
            {
                Fire(HeavyBullet, tgt, ShootPoints[0].transform.position);
                behavior.currentBoat.GetComponentInChildren<Animator>().SetTrigger("Shoot");
                Instantiate(heavyMuzzleFireVFX, gameObject.transform);
                behavior.heavyBulletSFX.PlaySound();
                return true;
            }
        }
        // False tells the caller nothing was fired, either because no pointer exists or there is
        // no target or the player is disabled.
        return false;
    }

    //responsible for instantiating bullets from their shoot points and the speeds they go at - speed is contained within the projectile code
    private void Fire(GameObject bullet, Transform sharkPos, Vector3 shootPos)
    {
        behavior.fireSFX.PlaySound();
        // The rotation here is overwritten by the LookAt below, which is what actually aims the
        // bullet.
        GameObject firedBullet = Instantiate(bullet, shootPos, Quaternion.LookRotation(shootPos, sharkPos.position));
        var projectile = firedBullet.GetComponent<Projectile>();
        // The projectile keeps the radar and owner so hits can be credited back to this player.
        projectile.radar = this;
        projectile.owner = owner;
        projectile.transform.LookAt(sharkPos);
    }

    //for generating a random time to check for pickups - rolls a new time for the bot to check for pickups
    //between the pickup ratio and the + - displacement
    public void BotPickupCheck()
    {
        // Random.Range with ints excludes the upper bound, so ratio 10 and displacement 3 gives 7
        // to 12.
        botPickup = Random.Range(botPickupRatio - botPickupRatioDisplacement, botPickupRatio + botPickupRatioDisplacement);
    }

    public void OnTriggerEnter(Collider other)
    {
        var pb = other?.GetComponentInParent<PlayerBehavior>();             //grabs the player
        var bb = other?.GetComponent<BonusBoatBehavior>();                  //grabs the boat
        var st = other?.GetComponent<SharkTargetBehavior>();                //grabs a shark
        var ownerPlayer = owner?.GetComponentInParent<PlayerBehavior>();    //grabs the player

        //if there's a bot that's not a shark
        if (!owner.isControlled && !ownerPlayer.state.PlayerInfo.IsShark)
        {
            //if it's a pickup or a boat
            if (other.tag == "PickUp" || bb != null)
            {
                //if the bot doesn't have a target
                if (!botTarget.HasTarget())
                {
                    //if the pickup check is above 0
                    if (botPickup > 0)
                    {
                        //reduces it's state
                        botPickup--;
                    }
                    //otherwise it sets the closest pickup to be the target
                    else
                    {
                        botTarget.SetPickUpTarget(other.gameObject);
                        // The target is only held for a limited time so a bot does not chase one
                        // thing forever.
                        StartCoroutine(ForgetTarget());
                    }

                }
            }
        }

            //if it is a bot that is a shark
            if (!owner.isControlled && ownerPlayer.state.PlayerInfo.IsShark && pb != null)
            {
                //if it doesn't have a target
                if (!botTarget.HasTarget())
                {
                    //if the pickup state is above 0
                    if(botPickup > 0)
                    {
                        //reduce the state
                        botPickup--;
                    }
                    //otherwise target the closest enemy player
                    else
                    {
                        botTarget.SetPlayer(pb);
                        StartCoroutine(ForgetTarget());
                    }
                }
            }
        

        //if a shark target entered, it is set as the target
        if(st != null)
        {
            enemyShark = st.gameObject;
        }

        //if the other player is a shark and the owner is not
        if (pb != null && pb.state.PlayerInfo.IsShark && ownerPlayer != null && !ownerPlayer.state.PlayerInfo.IsShark)
        {
            //set the enemy shark to be the shark
            enemyShark = pb.gameObject;
        }

        //otherwise then it is to add the entity to the list
        if (pb != null && pb != ownerPlayer)
        {
            // Every other player entering is tracked, not only sharks, so CheckEntitiesInBounds
            // can retarget later.
            entitiesInsideBounds.Add(pb.entity);
        }
    }
    //only thing on removing is it'll set the enemy shark to be null if the current enemy shark leaves.
    private void OnTriggerExit(Collider other)
    {
        var pb = other.GetComponentInParent<PlayerBehavior>();
        var st = other?.GetComponent<SharkTargetBehavior>();
        if(st != null && (enemyShark == st.gameObject))
        {
            enemyShark = null;
        }
        else if (pb != null)
        {
            entitiesInsideBounds.Remove(pb.entity);

            if (enemyShark == pb.gameObject)
            {
                enemyShark = null;
            }
            // An empty list means no one is left in range, so the target is dropped whatever it
            // was.
            if (entitiesInsideBounds.Count < 1)
            {
                enemyShark = null;
            }
        }
    }

    //resets the bot's target after 5 seconds or once the target is gone, then rolls a new pickup check
    private IEnumerator ForgetTarget()
    {
        float timeElapsed = 5f;

        // Stops early when a pickup is destroyed or a targeted player becomes disabled.
        while(timeElapsed >= 0f && botTarget.HasTarget())
        {
            timeElapsed -= Time.deltaTime;
            yield return null;
        }
        botTarget.Clear();
        // A fresh countdown is rolled so the bot skips a new number of candidates before its next
        // target.
        BotPickupCheck();
    }

    //setter for bot difficulty
    public void SetBotDifficulty(int ratio, int displacement)
    {
        botPickupRatio = ratio;
        botPickupRatioDisplacement = displacement;
    }

    //target struct
    public struct BotTarget
    {
        private GameObject pu;
        private PlayerBehavior pb;

        public GameObject GameObject
        {
            get
            {
                // A pickup takes precedence over a player; the setters keep only one of them set
                // at a time.
                return pu != null ? pu : pb != null ? pb.gameObject : null;
            }
        }

        public void SetPickUpTarget(GameObject pickup)
        {
            pu = pickup;
            pb = null;
        }

        public void SetPlayer(PlayerBehavior pb)
        {
            this.pb = pb;
            pu = null;
        }

        public bool HasTarget()
        {
            // A disabled player no longer counts as a target, which also ends ForgetTarget.
            return pu != null || (pb != null && !pb.state.PlayerInfo.IsDisabled);
        }

        public void Clear()
        {
            pu = null;
            pb = null;
        }
    }
}
