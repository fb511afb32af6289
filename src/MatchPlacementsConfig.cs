/*
 * Holds an inspector-editable list of placement points in a ScriptableObject asset, serialized by
 * Odin rather than by Unity.
 */
using System;
using System.Collections.Generic;

using Sirenix.OdinInspector;
using Sirenix.Serialization;

using UnityEngine;

[CreateAssetMenu(fileName = "MatchPlacements", menuName = "Configs/MatchPlacements" )]
public class MatchPlacementsConfig : SerializedScriptableObject
{
    [NonSerialized, OdinSerialize]
    public List<int> placementPoints;
}
