/*
 * Groups one action's UI pieces (a holder object, a progress slider and a trigger button), set in
 * the inspector and exposed read-only; ActionButton drives the slider value and the button's
 * interactable state.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ActionInfo
{
    // Holder //
    [SerializeField]
    private GameObject holder;

    public GameObject Holder
    {
        get
        {
            return holder;
        }
    }

    // Action Slider //

    [SerializeField]
    private Slider actionSlider;

    public Slider ActionSlider
    {
        get
        {
            return actionSlider;
        }
    }

    // Action Button //

    [SerializeField]
    private Button action;

    public Button Action
    {
        get
        {
            return action;
        }
    }

}
