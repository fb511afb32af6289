/*
 * Switches the scene's look between two stored presets, boat and jaws, by setting the ambient
 * light colours, two water material colours and one light's colour. The scene starts in boat mood,
 * and inspector buttons allow switching by hand. Both switch methods set the same six values, so
 * whichever runs last decides the look.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class MoodChanger : MonoBehaviour
{
    [SerializeField]
    public Material water;
    [SerializeField]
    public Light lightsource;
    [SerializeField]
    public MoodSettings boat;
    [SerializeField]
    public MoodSettings jaws;

    void Start() {
        ChangeToBoatMood();
    }

    void RecordBoatMood() {
        boat.groundColor = RenderSettings.ambientGroundColor;
        boat.equatorColor = RenderSettings.ambientEquatorColor;
        boat.skyColor = RenderSettings.ambientSkyColor;
        boat.shallowColorWaterTint = water.GetColor("_ShallowColor");
        boat.deepSeaColorWaterTint = water.GetColor("_DeepSeaColor");
        boat.lightColor = lightsource.color;
    }

    [Button("Jaws Mood")]
    public void ChangeToJawsMood() {
        RenderSettings.ambientGroundColor = jaws.groundColor;
        RenderSettings.ambientEquatorColor = jaws.equatorColor;
        RenderSettings.ambientSkyColor = jaws.skyColor;
        // These property names must exist on the water shader for the tints to take effect.
        water.SetColor("_ShallowColor", jaws.shallowColorWaterTint);
        water.SetColor("_DeepSeaColor", jaws.deepSeaColorWaterTint);
        lightsource.color = jaws.lightColor;
    }

    [Button("Boat Mood")]
    public void ChangeToBoatMood() {
        RenderSettings.ambientGroundColor = boat.groundColor;
        RenderSettings.ambientEquatorColor = boat.equatorColor;
        RenderSettings.ambientSkyColor = boat.skyColor;
        water.SetColor("_ShallowColor", boat.shallowColorWaterTint);
        water.SetColor("_DeepSeaColor", boat.deepSeaColorWaterTint);
        lightsource.color = boat.lightColor;
    }

    /// <summary>
    /// One preset. Its six colours map one to one onto the values the switch methods assign.
    /// </summary>
    [System.Serializable]
    public class MoodSettings {
        public Color equatorColor;
        public Color groundColor;
        public Color skyColor;
        public Color shallowColorWaterTint;
        public Color deepSeaColorWaterTint;
        public Color lightColor;
    }
}
