/*
 * Holds pick-up prefabs keyed by GameObject name and picks one at random, weighted by spawnWeight,
 * among those whose spawn window contains the elapsed game time.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;
using UniRx;


public class PickUpContainerConfig : SerializedMonoBehaviour
{
    [SerializeField] 
    private Dictionary<string, GameObject> pickUps;
    public Dictionary<string,GameObject> PickUps { get { return pickUps; } }
    public List<GameObject> pickUpGameObjs;
    [Button("Generate Pick Up List")]
    public void GeneratePickUpList()
    {
       // Rebuilt by an inspector button. Names become keys, so two objects with the same name make
       // Dictionary.Add throw.
       pickUps = new Dictionary<string, GameObject>();
       pickUpGameObjs.ForEach(pu => pickUps.Add(pu.gameObject.name, pu));
    }

    public string SelectPickUp(int origGameTime, float gameTime)
    {
        int candidatePointPool = 0;

        List<PickUpID> candidates = pickUps.Values.ToList().Select(v =>
            {
                var pu = v.GetComponent<PickUpID>();
                if (pu == null)
                {
                    pu = v.GetComponentInParent<PickUpID>();
                }

                return pu;
            }).Where(pu => (origGameTime - gameTime >= pu.spawnWindow.x && origGameTime - gameTime <= pu.spawnWindow.y))
            .ToList();


        candidates.ForEach(c => {candidatePointPool += c.spawnWeight;});

        // The int Range yields 1 to pool. Weights 2 and 3 give pool 5, and a roll of 4 passes 2,
        // then reaches 5 at the second candidate. With no candidates or only zero weights, nothing
        // matches and the result is empty.
        int selected = UnityEngine.Random.Range(1, candidatePointPool + 1);
        int search = 0;
        var pickUpSelect = candidates.FirstOrDefault(c =>
        {
            search += c.spawnWeight;
            return search >= selected;
        });

        
        if(pickUpSelect != null)
            return pickUpSelect.gameObject.name;

        return string.Empty;
    }
}
