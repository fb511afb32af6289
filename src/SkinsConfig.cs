/*
 * A config asset, made from the Configs/SkinsConfig menu, that maps each boat and shark skin type
 * to its display name and prefabs. Odin serializes the dictionaries, which Unity alone cannot
 * store.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

[CreateAssetMenu (fileName = "Skins", menuName = "Configs/SkinsConfig")]
public class SkinsConfig : SerializedScriptableObject {
    [OdinSerialize]
    public Dictionary<BoatSkinType, BoatSkin> boatSkins;

    [OdinSerialize]
    public Dictionary<SharkSkinType, SharkSkin> sharkSkins;

    /// <summary>
    /// NonSerialized keeps Unity from storing these two fields, which leaves their saving to
    /// OdinSerialize.
    /// </summary>
    [System.NonSerialized, OdinSerialize]
    public GameObject androidPrefab, macPrefab;

    public class BoatSkin {
        [OdinSerialize]
        public string displayName;

        [OdinSerialize]
        public GameObject boatsPrefab;

        [OdinSerialize]
        public GameObject shipWreck;
    }

    public class SharkSkin {
        [OdinSerialize]
        public string displayName;

        [OdinSerialize]
        public GameObject sharkPrefab;
    }
}
