/*
 * Drives one in-match ability button for whichever role the player has, boat or shark. Points
 * arrive through AddBoatActionPoints or AddSharkActionPoints and are clamped to 0–100 in a single
 * actionPoints field that both roles share. The value is mirrored to that role's slider and to an
 * ActionSliderPanel found by tag. At 100 the role's button becomes clickable, and a click makes
 * the owner's PlayerBehavior fire a heavy shot or start a boost. Start wires both buttons and
 * resets both roles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Bolt;

public class ActionButton : MonoBehaviour
{
    #region Boat Action Points

    /// Shark Radar //

    [HideInInspector]
    public Radar shootRadar;

    /// Owner //

    [HideInInspector]
    public BoltEntity owner;

    /// Action Points //

    public float actionPoints = 0.0f;

    /// Action Slider Panel //

    private ActionSliderPanel actionSlider;

    // Boat Action Button UI //

    [SerializeField]
    private ActionInfo boatAction;

    public ActionInfo BoatAction
    {
        get
        {
            return boatAction;
        }
    }

    // Shark Action Button UI //

    [SerializeField]
    private ActionInfo sharkAction;

    public ActionInfo SharkAction
    {
        get
        {
            return sharkAction;
        }
    }
    #endregion
    public void Start()
    {
        // Visibility comes from a stored boolean preference; deactivating here does not stop the
        // rest of Start, so the listeners below are still wired.
        gameObject.SetActive(CALDEZO.IO.Prefs.GetBool("ActionButton"));
        BoatAction.Action.onClick.AddListener(() => BoatActionShoot());
        SharkAction.Action.onClick.AddListener(() => SharkActionBoost());

        ResetBoatActionPoints();
        ResetSharkActionPoints();
    }

    public void AddBoatActionPoints(float points)
    {
        // Only the copy whose Bolt entity this client controls changes points or UI.
        if (owner.hasControl)
        {
            // The panel is found by tag on first use and cached; until then the reset methods skip
            // it through their null-conditional calls.
            if (actionSlider == null)
                actionSlider = GameObject.FindGameObjectWithTag("ActionSlider").GetComponent<ActionSliderPanel>();

            actionSlider.AddPoints(points);

            // Example: 80 plus 30 clamps to 100, so the slider reads 1.0 and the button turns on;
            // negative input cannot push the total below 0.
            actionPoints = Mathf.Clamp(actionPoints + points, 0.0f, 100.0f);

            BoatAction.ActionSlider.value = actionPoints / 100.0f;

            BoatAction.Action.interactable = actionPoints >= 100.0f;
        }
    }

    public void AddSharkActionPoints(float points)
    {
        if (owner.hasControl)
        {
            if (actionSlider == null)
                actionSlider = GameObject.FindGameObjectWithTag("ActionSlider").GetComponent<ActionSliderPanel>();

            actionSlider.AddPoints(points);

            actionPoints = Mathf.Clamp(actionPoints + points, 0.0f, 100.0f);

            SharkAction.ActionSlider.value = actionPoints / 100.0f;

            SharkAction.Action.interactable = actionPoints >= 100.0f;
        }
    }

    public void ResetBoatActionPoints()
    {
        actionPoints = 0;

        BoatAction.ActionSlider.value = 0;

        actionSlider?.ResetFill();

        BoatAction.Action.interactable = false;
    }

    public void ResetSharkActionPoints()
    {
        actionPoints = 0;

        SharkAction.ActionSlider.value = 0;

        actionSlider?.ResetFill(true);

        SharkAction.Action.interactable = false;
    }

    public void BoatActionShoot()
    {
        // Repeats the interactable check because this method is public and can be called directly.
        if (actionPoints < 100.0f)
            return;

        Debug.Log("---------------SHOT THE SHARK--------------");

        var behavior = owner.GetComponent<PlayerBehavior>();

        behavior.HeavyShot();
    }

    public void SharkActionBoost()
    {
        if (actionPoints < 100.0f)
            return;

        Debug.Log("---------------DASHED--------------");

        BoostJaws(owner);

        ResetSharkActionPoints();
    }

    /// <summary>
    /// Does nothing when the entity has no PlayerBehavior.
    /// </summary>
    private void BoostJaws(BoltEntity entity)
    {
        var behavior = entity.GetComponent<PlayerBehavior>();

        if(behavior != null)
        {
            behavior.StartBoostJaws();
        }
    }

}
