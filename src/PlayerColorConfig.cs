/*
 * Editor-made asset that exposes its serialized list of player colors through the read-only
 * PlayerColors property.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerColors", menuName = "Configs/PlayerColors")]
public class PlayerColorConfig : SerializedScriptableObject
{
        [SerializeField]
        private List<Color> playerColors;

        public List<Color> PlayerColors => playerColors;
}
