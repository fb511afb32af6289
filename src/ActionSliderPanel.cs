/*
 * Drives a three-layer progress bar. `progressFill` jumps at once to the new total, `mainFill`
 * climbs toward it in a coroutine, and `backgroundFill` marks the full length. All fill amounts
 * are scaled by `fillLimit`, so 100 points fills the bar to `fillLimit`, not to 1. When the bar
 * reaches the limit, all three layers snap to it, `doubleTapImg` appears, and the main color
 * ping-pongs until the fill drops or the slider is hidden. The shark or boat mode picks the main
 * color and whether the dash or the super-shot label is shown, and `SetTarget` makes the panel
 * trail a transform.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class ActionSliderPanel : MonoBehaviour
{
    public Image backgroundFill;
    public Image progressFill;
    public Image mainFill;
    public TMPro.TextMeshProUGUI doubleTapImg;
    public TMPro.TextMeshProUGUI dashImg;
    public TMPro.TextMeshProUGUI superShotImg;

    private bool isShark = false;

    /// <summary>
    /// The fillAmount that counts as a full bar; point values are percentages of it, so with 0.25 a
    /// value of 50 gives a fillAmount of 0.125.
    /// </summary>
    [TitleAttribute("Settings")]
    public float fillLimit = 0.25f;

    [TitleAttribute("Colors")]
    public Color backgroundColor = Color.black;
    public Color progressColor = Color.green;
    public Color boatColor = Color.blue;
    public Color sharkColor = Color.red;
    public Color completePingColor = Color.yellow;
    public Color completePongColor = Color.yellow;

    [TitleAttribute("Calls")]
    private float zOffset = 0f;
    private Transform target;
    private Coroutine mainFillRoutine;
    private Coroutine pingPongRoutine;

	private void Start() {
        progressFill.color = progressColor;
        mainFill.color = boatColor;

        if(superShotImg == null) { return; }
        superShotImg.gameObject.SetActive(true);
    }

	[ButtonAttribute("Reset")]
    public void ResetFill(bool isShark = false, float toAmount = 0) {
        backgroundFill.fillAmount = fillLimit;
        progressFill.fillAmount = fillLimit * (toAmount / 100);
        mainFill.fillAmount = fillLimit * (toAmount / 100);

        // The field must be set before the color helpers run, because they read it to choose which
        // label to show.
        this.isShark = isShark;

        if(isShark) {
            SetSharkColors();
        }
        else {
            SetBoatColors();
        }

        if (mainFill.fillAmount >= fillLimit) {
            OnFillComplete();
        }
        // This runs after the completion check, so `doubleTapImg` ends up hidden even when this
        // reset completed the bar.
        doubleTapImg.gameObject.SetActive(false);
    }

    [ButtonAttribute("Add Points")]
    public void AddPoints(float amount) {
        // This adds to the current total without clamping. With `fillLimit` 0.25, `amount` 40 adds
        // 0.1. An overshoot is pulled back to `fillLimit` by `OnFillComplete`.
        progressFill.fillAmount += fillLimit * (amount / 100);
        // Restarting the animation keeps a single coroutine moving `mainFill` toward the latest
        // total.
        if (mainFillRoutine != null) StopCoroutine(mainFillRoutine);
        mainFillRoutine = StartCoroutine(MainGradualFill());

        if (progressFill.fillAmount >= fillLimit) {
            OnFillComplete();
        }
    }

    private IEnumerator MainGradualFill() {
        // The fill rises by 0.1 per second, so closing a 0.1 gap takes about one second.
        var speed = 0.1f;
        while (mainFill.fillAmount < progressFill.fillAmount) {
            mainFill.fillAmount += Time.deltaTime * speed;            
            yield return null;
        }
        // Snaps to the exact target, removing any overshoot from the last frame's step.
        mainFill.fillAmount = progressFill.fillAmount;
    }

    public void OffsetAndScale() {
        // Each call adds another 0.1 to every scale axis, so repeated calls keep growing the
        // background.
        zOffset = 5.5f;
        backgroundFill.rectTransform.localScale = new Vector3(backgroundFill.rectTransform.localScale.x + 0.1f, backgroundFill.rectTransform.localScale.y + 0.1f, backgroundFill.rectTransform.localScale.z + 0.1f);
    }

    /// <summary>
    /// This differs from `SetBoatColors` only in the main color; the label visibility in both
    /// follows the `isShark` field.
    /// </summary>
    private void SetSharkColors() {
        mainFill.color = sharkColor;
        dashImg.gameObject.SetActive(isShark);
        superShotImg.gameObject.SetActive(!isShark);
    }

    private void SetBoatColors() {
        mainFill.color = boatColor;
        dashImg.gameObject.SetActive(isShark);
        superShotImg.gameObject.SetActive(!isShark);
    }

    [ButtonAttribute("Trigger Fill Complete")]
    public void OnFillComplete() {
        backgroundFill.fillAmount = fillLimit;
        progressFill.fillAmount = fillLimit;
        mainFill.fillAmount = fillLimit;
        mainFill.color = completePingColor;
        doubleTapImg.gameObject.SetActive(true);
        // Only one color ping-pong runs at a time; a repeated completion restarts it from the ping
        // color.
        if (pingPongRoutine != null) StopCoroutine(pingPongRoutine);
        pingPongRoutine = StartCoroutine(PingPongCompleteColors());
    }

    public void SetTarget(Transform target) {
        this.target = target;
        // The follow loop ends once `target` becomes null, which includes a destroyed Unity
        // object.
        StartCoroutine(FollowTarget());
    }

    public void HideSlider() {
        // Clearing the background color also ends `PingPongCompleteColors`, because its loop
        // checks for `Color.clear`.
        backgroundFill.color = Color.clear;
        progressFill.color = Color.clear;
        mainFill.color = Color.clear;

        doubleTapImg.gameObject.SetActive(false);
        dashImg.gameObject.SetActive(false);
        superShotImg.gameObject.SetActive(false);
    }

    public void ShowSlider() {
        backgroundFill.color = backgroundColor;
        progressFill.color = progressColor;
        mainFill.color = isShark ? sharkColor : boatColor;

        // Hiding stopped the ping-pong, so a full bar restarts it when shown again.
        if (mainFill.fillAmount >= fillLimit) {
            OnFillComplete();
        }

        dashImg.gameObject.SetActive(isShark);
        superShotImg.gameObject.SetActive(!isShark);
    }

    private IEnumerator FollowTarget() {
        while (target != null) {
            // The height is pinned to 0, and the panel trails the target by `zOffset` on z.
            transform.position = new Vector3(target.position.x, 0, target.position.z - zOffset);
            yield return null;
        }
    }

    private IEnumerator PingPongCompleteColors() {
        float percent = 0f;
        bool isPinging = true;
        // The loop runs until the bar drops below the limit or the slider is hidden.
        while (mainFill.fillAmount >= fillLimit && backgroundFill.color != Color.clear) {
            if(isPinging) {
                percent += Time.deltaTime;
            }
            else {
                percent -= Time.deltaTime;
            }
            // `Color.Lerp` clamps its factor, so a `percent` slightly past 0 or 1 simply holds the
            // end color for that frame.
            mainFill.color = Color.Lerp(completePingColor, completePongColor, percent);

            yield return null;

            // The direction flips only after a frame has been drawn at or beyond an end, so
            // `percent` moves from 0 to 1 and back, one second each way.
            if(percent >= 1f && isPinging) { isPinging = false; }
            else if (percent <= 0f && !isPinging) { isPinging = true; }
        }
    }
}
