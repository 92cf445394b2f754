/*
 * Drives the in-game HUD. Start picks one score panel (or none) and decides whether distance,
 * time-left and mission widgets are visible from the game type. Update then refreshes speed, time
 * or distance, score, high-speed and wrong-lane notices and the score multiplier, either every
 * frame or, on low quality, about every 0.2 s. Coroutines animate the time-attack clock pulse, the
 * 3-2-1-GO countdown (which raises static events at its start and at GO), near-pass score popups
 * and a fading broken-glass overlay. While enabled, it listens to GameController's extra-time
 * events, and its mission setters write only while the mission bar is active.
 */
using System;
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static members (the pulse coroutine handle, near-pass slot index, next refresh time, countdown
/// events and cached instance) are shared by all instances, not kept per object.
/// </summary>
public class InGameController : MonoBehaviour
{
    private CarController carController;
    public GameObject container;
    public GameObject brokenGlassLeftGO;
    public GameObject brokenGlassRightGO;

    public Image distanceBGSprite;
    public Text distanceAmountLabel;
    public Text distanceUnitLabel;

    public Text timeLeftAmountLabel;
    public Image timeLeftBGSprite;
    public Mask timeLeftBGMask;
    /// <summary>
    /// Set by the extra-time handlers; while true, Update scrolls the extra-time sprite.
    /// </summary>
    private bool isTimeIncreasing;
    public Image extraTimeAnimationSprite;

    public Text speedAmountLabel;

    private ScoreUI scoreUI;

    public ScoreUI scoreLeft;
    public ScoreUI scoreRight;

    public MissionUI currentMission;

    public Text timerLabel;
    /// <summary>
    /// Non-null exactly while the pulse coroutine started by startTimeAttackTimerAnimation runs; it
    /// is both the guard against a second start and the handle passed to StopCoroutine.
    /// </summary>
    public static IEnumerator timeAttackTimerAnimationEnumerator;

    /// <summary>
    /// Records whether the multiplier widgets are shown, so Update calls show or hide only when the
    /// state changes.
    /// </summary>
    private bool scoreMultiplierIsActive;

    private string[] speedTextCaches = new string[300];

    public Image gasPedalSprite;
    public Image brakePedalSprite;

    public GameObject notificationForHighSpeedGO;
    public Text notificationForHighSpeedText;

    public GameObject notificationForWrongLaneGO;
    public Text notificationForWrongLaneText;

    public delegate void screenTimerBeganHandler();

    public static event screenTimerBeganHandler screenTimerBegan;

    public delegate void screenTimerEndedHandler();

    public static event screenTimerEndedHandler screenTimerEnded;

    public RectTransform nearPassContainer;
    /// <summary>
    /// Pool of popup labels reused round robin; with three labels, successive popups use slots 0,
    /// 1, 2, 0 and so on.
    /// </summary>
    public Text[] nearPassTexts;
    public Color nearPassColor = new Color(117, 206, 130, 255);
    /// <summary>
    /// Indexed by the lane number passed to playNearMissAnimation, so it needs an entry for every
    /// lane used.
    /// </summary>
    public Vector2[] nearPassPositions;
    private static int currentNearPassIndex;

    /// <summary>
    /// True when quality level is below 2; Update then refreshes the HUD only once per 0.2 s of
    /// game time.
    /// </summary>
    private bool isUIUpdatesLimited;
    private static float nextUIUpdate = 0f;

    private static InGameController _instance;

    /// <summary>
    /// Lazily finds the controller in the scene when the cache is null; Unity's null check is also
    /// true for a destroyed object, so a stale reference is looked up again, and the result is null
    /// if none exists.
    /// </summary>
    public static InGameController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<InGameController>();
            }

            return _instance;
        }
    }

    void Start()
    {
        // Must come first: the MULTIPLAYER branch below compares scoreUI with scoreRight, which
        // only setScoreUI assigns.
        setScoreUI();

        // For example, quality levels 0 and 1 throttle updates, while 2 and above refresh every
        // frame.
        isUIUpdatesLimited = DataController.instance.qualityLevel < 2;

        for (int i = 0; i < 300; i++)
        {
            speedTextCaches[0] = i.ToString();
        }

        // Update and calculateNearPassPosition dereference this car, so GameController must have
        // it set before this Start runs.
        carController = GameController.carController;

        // Time attack shows only the time left; multiplayer with the right panel shows neither
        // distance nor time; the remaining modes show distance. Multiplayer without a target
        // distance leaves scoreUI null, fails the third test and lands in the final else.
        if (ApplicationController.gameType == GameType.TIME_ATTACK)
        {
            distanceBGSprite.enabled = false;
            distanceAmountLabel.enabled = false;
            distanceUnitLabel.enabled = false;

            timeLeftAmountLabel.enabled = true;
            timeLeftBGSprite.enabled = true;

            ShowMissionBar(false);
        }
        else if (ApplicationController.gameType == GameType.FREE_RIDE)
        {
            distanceBGSprite.enabled = true;
            distanceAmountLabel.enabled = true;
            distanceUnitLabel.enabled = true;

            timeLeftAmountLabel.enabled = false;
            timeLeftBGSprite.enabled = false;

            ShowMissionBar(false);
        }
        else if (ApplicationController.gameType == GameType.MULTIPLAYER && scoreUI == scoreRight)
        {
            distanceBGSprite.enabled = false;
            distanceAmountLabel.enabled = false;
            distanceUnitLabel.enabled = false;

            timeLeftAmountLabel.enabled = false;
            timeLeftBGSprite.enabled = false;

            ShowMissionBar(false);
        }
        else if (ApplicationController.gameType == GameType.MISSIONS)
        {
            distanceBGSprite.enabled = true;
            distanceAmountLabel.enabled = true;
            distanceUnitLabel.enabled = true;

            timeLeftAmountLabel.enabled = false;
            timeLeftBGSprite.enabled = false;

            ShowMissionBar(enabled);
        }
        else
        {
            distanceBGSprite.enabled = true;
            distanceAmountLabel.enabled = true;
            distanceUnitLabel.enabled = true;

            timeLeftAmountLabel.enabled = false;
            timeLeftBGSprite.enabled = false;
            
            ShowMissionBar(false);
        }
    }
    
    /// <summary>
    /// The null check keeps repeated calls from stacking pulses; since the method is static, the
    /// coroutine runs on the singleton.
    /// </summary>
    public static void startTimeAttackTimerAnimation()
    {
        if (timeAttackTimerAnimationEnumerator == null)
        {
            timeAttackTimerAnimationEnumerator = instance.timeAttackTimerAnimation();

            instance.StartCoroutine(timeAttackTimerAnimationEnumerator);
        }
    }


    /// <summary>
    /// Clearing the handle lets a later start launch a new pulse. The colour is reset even when
    /// nothing ran, because stopping can cut a fade midway.
    /// </summary>
    public static void stopTimeAttackTimerAnimation()
    {
        if (timeAttackTimerAnimationEnumerator != null)
        {
            instance.StopCoroutine(timeAttackTimerAnimationEnumerator);
            timeAttackTimerAnimationEnumerator = null;
        }
        instance.timeLeftBGSprite.color = Color.white;
    }

    /// <summary>
    /// Endless one-second cycle: a clock tick and 0.5 s from white to red, then 0.5 s back to
    /// white. When fewer than 4 seconds remain, a second tick is added at the red peak, so the
    /// clock ticks twice per cycle.
    /// </summary>
    public IEnumerator timeAttackTimerAnimation()
    {
        while (true)
        {
            SoundController.instance.playFromPool(AudioType.UI_CLOCK);
            float startTime = Time.time;
            float duration = 0.5f;
            float endTime = startTime + duration;

            while (Time.time < endTime)
            {
                // t is elapsed over duration; 0.25 s in gives 0.5, halfway to red. Color.Lerp
                // clamps t, so a last frame past the end stays at red.
                timeLeftBGSprite.color = Color.Lerp(Color.white, Color.red, (Time.time - startTime)/duration);
                yield return new WaitForEndOfFrame();
            }

            if (GameController.timeAttackLeftTime < 4)
            {
                SoundController.instance.playFromPool(AudioType.UI_CLOCK);
            }

            startTime = Time.time;
            duration = 0.5f;
            endTime = startTime + duration;

            while (Time.time < endTime)
            {
                timeLeftBGSprite.color = Color.Lerp(Color.red, Color.white, (Time.time - startTime)/duration);
                yield return new WaitForEndOfFrame();
            }

        }
    }

    public static string GarbageFreeString(System.Text.StringBuilder sb)
    {
        return (string)typeof(System.Text.StringBuilder).GetField("_str", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sb);
    }

    /// <summary>
    /// Multiplayer uses the right panel only when the selected room has a positive target distance,
    /// free ride uses none, and any other mode uses the left. Every part of a panel not chosen is
    /// disabled; the chosen panel is left untouched. For example, multiplayer with target distance
    /// 0 hides both panels.
    /// </summary>
    public void setScoreUI()
    {
        scoreUI = null;

        if (ApplicationController.gameType == GameType.MULTIPLAYER)
        {
            if (MultiplayerConnection.SelectedRoomType.TargetDistance > 0)
            {
                scoreUI = scoreRight;
            }
        }
        else if (ApplicationController.gameType != GameType.FREE_RIDE)
        {
            scoreUI = scoreLeft;
        }

        if (scoreUI != scoreLeft)
        {
            scoreLeft.MultiplierText.enabled = false;
            scoreLeft.MultiplierBG.enabled = false;
            scoreLeft.MultiplierFG.enabled = false;
            scoreLeft.Text.enabled = false;
            scoreLeft.BG.enabled = false;
        }

        if(scoreUI != scoreRight) {
            scoreRight.MultiplierText.enabled = false;
            scoreRight.MultiplierBG.enabled = false;
            scoreRight.MultiplierFG.enabled = false;
            scoreRight.Text.enabled = false;
            scoreRight.BG.enabled = false;
        }
    }

    /// <summary>
    /// The flag is cleared even without a panel, so Update does not call this again on every
    /// refresh.
    /// </summary>
    public void hideMultiplier()
    {
        scoreMultiplierIsActive = false;
        if (scoreUI != null)
        {
            scoreUI.MultiplierFG.enabled = false;
            scoreUI.MultiplierBG.enabled = false;
            scoreUI.MultiplierText.enabled = false;
        }
    }

    /// <summary>
    /// Sets the flag even when scoreUI is null, matching hideMultiplier, so Update toggles only on
    /// real changes.
    /// </summary>
    public void showMultiplier()
    {
        scoreMultiplierIsActive = true;
        if (scoreUI != null)
        {
            scoreUI.MultiplierFG.enabled = true;
            scoreUI.MultiplierBG.enabled = true;
            scoreUI.MultiplierText.enabled = true;
        }
    }

    public void hideUI()
    {
        container.SetActive(false);
    }

    public void displayUI()
    {
        container.SetActive(true);
    }

    /// <summary>
    /// Subscribes to the static extra-time events only while enabled; OnDisable removes the same
    /// handlers so a disabled or destroyed controller is no longer called.
    /// </summary>
    private void OnEnable()
    {
        GameController.extraTimeStarted += extraTimeStarted;
        GameController.extraTimeEnded += extraTimeEnded;
    }

    private void OnDisable()
    {
        GameController.extraTimeStarted -= extraTimeStarted;
        GameController.extraTimeEnded -= extraTimeEnded;
    }

    /// <summary>
    /// Lane overload: takes the next pooled label, advances the shared index, then starts the popup
    /// from that lane's stored position.
    /// </summary>
    public void playNearMissAnimation(int laneIndex, int score)
    {
        Text currentText = nearPassTexts[currentNearPassIndex];

        currentNearPassIndex = (currentNearPassIndex + 1) % nearPassTexts.Length;

        currentText.text = string.Format("+{0}", score);

        currentText.color = nearPassColor;

        currentText.enabled = true;

        Vector2 startPos = nearPassPositions[laneIndex];

        StartCoroutine(playNearMissAnimationEnumerator(currentText, startPos));
    }
    /// <summary>
    /// Same as the lane overload, but the start point comes from the camera mode and a side offset
    /// instead of the lane table.
    /// </summary>
    public void playNearMissAnimation(float direction, int score)
    {
        Text currentText = nearPassTexts[currentNearPassIndex];

        currentNearPassIndex = (currentNearPassIndex + 1) % nearPassTexts.Length;

        currentText.text = string.Format("+{0}", score);

        currentText.color = nearPassColor;

        currentText.enabled = true;

        Vector2 startPos = calculateNearPassPosition(direction);

        StartCoroutine(playNearMissAnimationEnumerator(currentText, startPos));
    }

    /// <summary>
    /// x is a fraction of the container width and y a fixed height. Slow motion wins over camera
    /// mode and offsets from the car's viewport x; chase also follows the car; hood and back are
    /// centred at 0.5. Other modes return zero. Example: hood, direction 1, width 800 gives (0.8 ×
    /// 800, 220) = (640, 220).
    /// </summary>
    Vector2 calculateNearPassPosition(float direction)
    {
        if(GameController.isSlowMotionActive)
        {
         return new Vector2((Camera.main.WorldToViewportPoint(carController.transform.position).x + 0.05f * direction) * nearPassContainer.rect.width, 120f);
        } else if(CameraController.instance.currentCameraSettings.mode == CameraMode.CHASE_CAM)
        {
            Vector3 carPosition = Camera.main.WorldToViewportPoint(carController.transform.position);
            return new Vector2((carPosition.x + 0.1f * direction) * nearPassContainer.rect.width, 220f);
        }else if(CameraController.instance.currentCameraSettings.mode == CameraMode.HOOD)
        {
            return new Vector2((0.5f + 0.3f * direction) * nearPassContainer.rect.width, 220f);
        } else if(CameraController.instance.currentCameraSettings.mode == CameraMode.BACK)
        {
            return new Vector2((0.5f + 0.1f * direction) * nearPassContainer.rect.width, 220f);
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Over 0.6 s the label rises 60 units. The fade factor (elapsed − 0.3) / 0.3 is negative for
    /// the first 0.3 s and clamped to 0, so text and shadow stay opaque, then reach alpha 0 at 0.6
    /// s. At 0.45 s, for instance, alpha is half and the label is 45 units up.
    /// </summary>
    public IEnumerator playNearMissAnimationEnumerator(Text nearPassText, Vector2 startPos)
    {
        float startTime = Time.time;
        float duration = 0.6f;
        float endTime = Time.time + duration;

        Color startColor = nearPassColor;
        Color shadowStartColor = Color.black;

        Color shadowEndColor = Color.black;
        Color endColor = nearPassColor;
        endColor.a = 0;

        shadowEndColor.a = 0;

        Vector2 endPos = startPos + new Vector2(0, 60);
        
        RectTransform rectTransform = nearPassText.rectTransform;

        Shadow shadow = nearPassText.GetComponent<Shadow>();

        while (Time.time < endTime)
        {
            nearPassText.color = Color32.Lerp(startColor, endColor, (Time.time - startTime - 0.3f)/0.3f);
            
            shadow.effectColor = Color32.Lerp(shadowStartColor, shadowEndColor, (Time.time - startTime - 0.3f)/0.3f);

            rectTransform.anchoredPosition = Vector2.Lerp(startPos, endPos, (Time.time - startTime)/duration);
            
            yield return new WaitForEndOfFrame();
        }

        // Hides the pooled label once the animation ends, so the slot is blank until it is reused.
        nearPassText.enabled = false;
    }

    /// <summary>
    /// Ends the extra-time effect: Update stops scrolling and the mask and sprite are hidden.
    /// </summary>
    private void extraTimeEnded()
    {
        isTimeIncreasing = false;
        timeLeftBGMask.enabled = false;
        extraTimeAnimationSprite.enabled = false;
    }

    private void extraTimeStarted()
    {
        isTimeIncreasing = true;
        timeLeftBGMask.enabled = true;
        extraTimeAnimationSprite.enabled = true;
    }

    public void startTimer()
    {
        StartCoroutine(startScreenTimer());
    }

    /// <summary>
    /// Uses realtimeSinceStartup, so the countdown still advances when Time.timeScale is 0. Each
    /// label is shown green at full size for 0.2 s, then fades to transparent and shrinks to 0.7
    /// over 0.1 s. Roughly: "2" at 0.4 s, "1" at 0.9 s, "GO" at 1.4 s, hidden at 1.9 s, ignoring
    /// frame granularity.
    /// </summary>
    private IEnumerator startScreenTimer()
    {
        if (screenTimerBegan != null)
        {
            screenTimerBegan();
        }

        // Same green twice, differing only in alpha (255 to 0), so the fade changes transparency
        // only.
        Color startColor = new Color32(66, 139, 55, 255);
        Color finalColor = new Color32(66, 139, 55, 0);

        Vector3 startScale = Vector3.one;
        Vector3 finalScale = Vector3.one * 0.7f;

        float holdDuration = 0.2f;
        float fadeDuration = 0.1f;

        float begin = Time.realtimeSinceStartup;

        // 3
        timerLabel.enabled = true;
        timerLabel.text = "3";

        timerLabel.color = startColor;

        timerLabel.rectTransform.localScale = startScale;

        while (Time.realtimeSinceStartup < begin + holdDuration)
        {
            // A plain value yielded from a Unity coroutine resumes it on the next frame.
            yield return false;
        }

        begin = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < begin + fadeDuration)
        {
            timerLabel.color = Color.Lerp(startColor, finalColor, (Time.realtimeSinceStartup - begin) / fadeDuration);

            timerLabel.rectTransform.localScale = Vector3.Lerp(startScale, finalScale, (Time.realtimeSinceStartup - begin) / fadeDuration);

            yield return false;
        }

        // 2
        while (Time.realtimeSinceStartup < begin + holdDuration)
        {
            yield return false;
        }

        // The preceding wait measured from the fade's start, so "2" appears about 0.1 s after "3"
        // finished fading.
        timerLabel.text = "2";

        timerLabel.color = startColor;

        timerLabel.rectTransform.localScale = startScale;

        begin = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < begin + holdDuration)
        {
            yield return false;
        }

        begin = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < begin + fadeDuration)
        {
            timerLabel.color = Color.Lerp(startColor, finalColor, (Time.realtimeSinceStartup - begin) / fadeDuration);

            timerLabel.rectTransform.localScale = Vector3.Lerp(startScale, finalScale, (Time.realtimeSinceStartup - begin) / fadeDuration);

            yield return false;
        }

        begin = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < begin + holdDuration)
        {
            yield return false;
        }

        timerLabel.text = "1";

        timerLabel.color = startColor;

        timerLabel.rectTransform.localScale = startScale;

        begin = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < begin + holdDuration)
        {
            yield return false;
        }

        // 1
        begin = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < begin + fadeDuration)
        {
            timerLabel.color = Color.Lerp(startColor, finalColor, (Time.realtimeSinceStartup - begin) / fadeDuration);

            timerLabel.rectTransform.localScale = Vector3.Lerp(startScale, finalScale, (Time.realtimeSinceStartup - begin) / fadeDuration);

            yield return false;
        }

        begin = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < begin + holdDuration)
        {
            yield return false;
        }

        timerLabel.text = "GO";

        timerLabel.color = startColor;

        timerLabel.rectTransform.localScale = startScale;

        // Fires as GO appears, before its hold and fade, so listeners start while GO is still on
        // screen.
        if (screenTimerEnded != null)
        {
            screenTimerEnded();
        }

        begin = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < begin + holdDuration)
        {
            yield return false;
        }

        begin = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < begin + fadeDuration)
        {
            timerLabel.color = Color.Lerp(startColor, finalColor, (Time.realtimeSinceStartup - begin) / fadeDuration);

            timerLabel.rectTransform.localScale = Vector3.Lerp(startScale, finalScale, (Time.realtimeSinceStartup - begin) / fadeDuration);

            yield return false;
        }

        // end

        begin = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < begin + holdDuration)
        {
            yield return false;
        }

        timerLabel.enabled = false;
    }


    /// <summary>
    /// Only the hood camera at quality above 0 shows the crack; otherwise the call does nothing.
    /// </summary>
    public void displayBrokenGlass(bool isLeft)
    {
        GameObject glassToPut;

        if (isLeft)
        {
            glassToPut = brokenGlassLeftGO;
        }
        else
        {
            glassToPut = brokenGlassRightGO;
        }

        if (CameraController.instance.currentCameraSettings.mode == CameraMode.HOOD && DataController.instance.qualityLevel > 0)
        {
            StartCoroutine(displayBrokenGlassCoroutine(glassToPut));
        }
    }

    /// <summary>
    /// Shows the glass at full alpha for 1 s of scaled time, then lowers _Alpha linearly from 1 to
    /// 0 over 2 s (0.5 s into the fade gives 0.75), then deactivates it. Setting alpha to 1 at the
    /// start undoes the previous run's last faded value.
    /// </summary>
    IEnumerator displayBrokenGlassCoroutine(GameObject glassGO)
    {
        int alphaID = Shader.PropertyToID("_Alpha");

        Material brokenGlassMaterial = glassGO.GetComponent<RawImage>().material;

        brokenGlassMaterial.SetFloat(alphaID, 1f);

        glassGO.SetActive(true);

        yield return new WaitForSeconds(1f);

        float start = Time.time;
        float end = start + 2.0f;

        while (Time.time < end)
        {
            brokenGlassMaterial.SetFloat(alphaID, 1f - (Time.time - start) / 2);
            yield return false;
        }

        glassGO.SetActive(false);
    }

    void Update()
    {
        // When limited, frames before nextUIUpdate return early, delaying even multiplier toggles;
        // for example, a refresh at t = 10.0 makes the next one the first frame at or after 10.2.
        if (isUIUpdatesLimited && nextUIUpdate > Time.time) return;
        nextUIUpdate = Time.time + 0.2f;

        if (carController.carStatus != CarStatus.CRASHED)
        {
            // Rounds up, so 87.2 shows as "88"; a crashed car shows "0" whatever its speed value.
            speedAmountLabel.text = Mathf.CeilToInt(carController.currentSpeed).ToString();
        }
        else
        {
            speedAmountLabel.text = "0";
        }

        if (ApplicationController.gameType == GameType.TIME_ATTACK)
        {
            // Shows the live countdown while playing or paused; otherwise it shows the full
            // duration rounded, so 59.6 shows as "60".
            if (GameController.gameStatus == GameStatus.INGAME || GameController.gameStatus == GameStatus.PAUSED)
            {
                timeLeftAmountLabel.text = GameController.getTimeLeft();

                if (isTimeIncreasing)
                {
                    // Moves the sprite up 100 units per second and wraps at 128; for example, y =
                    // 127 plus 2 becomes 1.
                    extraTimeAnimationSprite.rectTransform.anchoredPosition = new Vector2(0f, (extraTimeAnimationSprite.rectTransform.anchoredPosition.y + Time.deltaTime * 100) % 128);
                }
            }
            else
            {
                timeLeftAmountLabel.text = Mathf.RoundToInt(GameController.timeAttackDuration).ToString();
            }
        }
        else
        {
            // Two decimals, so 3.14159 shows as "3.14".
            distanceAmountLabel.text = string.Format("{0:0.00}", carController.getDistance());
        }

        if (ApplicationController.gameType != GameType.FREE_RIDE)
        {
            if (scoreUI != null)
            {
                // Floors the score, so 1234.9 shows as "1234".
                scoreUI.Text.text = Mathf.FloorToInt(GameController.selfScore).ToString();
            }

            // The notice object is toggled only on change, while the text is rewritten on each
            // refresh, with the duration to one decimal (2.46 shows as 2.5).
            if (GameController.currentHighSpeedDuration > 0)
            {
                if (!notificationForHighSpeedGO.activeSelf)
                {
                    notificationForHighSpeedGO.SetActive(true);
                }

                notificationForHighSpeedText.text = ScriptLocalization.highspeed + "  " + GameController.currentHighSpeedDuration.ToString("0.0") + " " + ScriptLocalization.seconds;
            }
            else if (notificationForHighSpeedGO.activeSelf)
            {
                notificationForHighSpeedGO.SetActive(false);
            }

            // Only two-lane roads outside multiplayer touch the wrong-lane notice; elsewhere it
            // keeps whatever state it already has.
            if (ApplicationController.gameType != GameType.MULTIPLAYER && ApplicationController.laneType == LaneType.TWOLANES)
            {
                if (GameController.currentOppositeLaneDuration > 0)
                {
                    if (!notificationForWrongLaneGO.activeSelf)
                    {
                        notificationForWrongLaneGO.SetActive(true);
                    }

                    notificationForWrongLaneText.text = ScriptLocalization.wronglane + "  " + GameController.currentOppositeLaneDuration.ToString("0.0") + " " + ScriptLocalization.seconds;
                }
                else if (notificationForWrongLaneGO.activeSelf)
                {
                    notificationForWrongLaneGO.SetActive(false);
                }
            }


        }

        // With the flag, each widget toggle happens once per transition: a multiplier rising from
        // 1 to 2 shows the widgets, and dropping back to 1 hides them.
        if (!scoreMultiplierIsActive && GameController.selfScoreMultiplier > 1)
        {
            showMultiplier();
        }
        else if (scoreMultiplierIsActive && GameController.selfScoreMultiplier < 2)
        {
            hideMultiplier();
        }

        if (scoreMultiplierIsActive && scoreUI != null)
        {
            // The fill bar follows the fraction of multiplier time left, and the label reads, for
            // example, "x3".
            scoreUI.MultiplierFG.fillAmount = GameController.getSelfScoreMultiplierTimeLeftPercent();
            scoreUI.MultiplierText.text = "x" + GameController.selfScoreMultiplier;
        }
    }

    /// <summary>
    /// Ignored while the mission bar is inactive; the same gate guards the other mission setters.
    /// </summary>
    public void SetCurrentMissionsTitle(string title)
    {
        if (currentMission.missionObj.activeSelf)
        {
            currentMission.title.text = title;
        }   
    }

    /// <summary>
    /// All three icons are cleared first, so an unknown name leaves no icon shown.
    /// </summary>
    public void SetCurrentMissionsIcon(string iconName)
    {
        if (currentMission.missionObj.activeSelf)
        {
            currentMission.iconCheck.enabled = false;
            currentMission.iconRocket.enabled = false;
            currentMission.iconFailed.enabled = false;

            if (iconName == "iconCheck")
            {
                currentMission.iconCheck.enabled = true;
            }
            else if (iconName == "iconRocket")
            {
                currentMission.iconRocket.enabled = true;
            }
            else if(iconName == "iconFailed")
            {
                currentMission.iconFailed.enabled = true;
            }
        }
    }

    /// <summary>
    /// The bar is active only when a current mission exists and enabled is true; with no mission it
    /// is forced off.
    /// </summary>
    public void ShowMissionBar(bool enabled)
    {
        MissionsController.Mission mission = MissionsController.instance.GetCurrentMission();
        if (mission != null)
        {
            currentMission.missionObj.SetActive(enabled);
        }
        else
        {
            currentMission.missionObj.SetActive(false);
        }
    }

    /// <summary>
    /// Each call also shows the stats panel. The first call for a stat only activates its widget
    /// without writing the value; the value appears from the next call on. For example, near_pass 3
    /// then 4 shows "4". Unknown types only show the panel.
    /// </summary>
    public void SetMissionStats(string type, int value)
    {
        if (currentMission.missionObj.activeSelf)
        {
            ShowMissionStats(true);
            if (type == "time_left")
            {
                if (currentMission.statTimeLeft.activeSelf)
                {
                    currentMission.statTimeLeft.GetComponentInChildren<Text>().text = value.ToString();
                }
                else
                {
                    currentMission.statTimeLeft.SetActive(true);
                }
            }
            if (type == "near_pass")
            {
                if (currentMission.statNearPass.activeSelf)
                {
                    currentMission.statNearPass.GetComponentInChildren<Text>().text = value.ToString();
                }
                else
                {
                    currentMission.statNearPass.SetActive(true);
                }
            }
            if (type == "wrong_lane_time")
            {
                if (currentMission.wrongLaneTime.activeSelf)
                {
                    currentMission.wrongLaneTime.GetComponentInChildren<Text>().text = value.ToString();
                }
                else
                {
                    currentMission.wrongLaneTime.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Hiding also deactivates each stat widget, so each one must be activated again by
    /// SetMissionStats or EnableStat; showing activates only the panel and leaves the stats as they
    /// were.
    /// </summary>
    public void ShowMissionStats(bool enabled)
    {
        if (currentMission.missionObj.activeSelf)
        {
            if (!enabled)
            {
                currentMission.statTimeLeft.SetActive(false);
                currentMission.statNearPass.SetActive(false);
                currentMission.wrongLaneTime.SetActive(false);
            }
            currentMission.missionStatsObj.SetActive(enabled);
        }
    }

    /// <summary>
    /// Unlike the other mission setters, this does not check that the bar is active; names other
    /// than the two listed are ignored.
    /// </summary>
    public void EnableStat(string stat, bool enabled)
    {
        if (stat == "time_left")
        {
            currentMission.statTimeLeft.SetActive(enabled);
        }
        else if(stat == "near_pass")
        {
            currentMission.statNearPass.SetActive(enabled);
        }
    }
}

/// <summary>
/// Serializable so the Inspector can fill it: one score panel's label, background and multiplier
/// widgets, which setScoreUI disables together when the panel is not chosen.
/// </summary>
[Serializable]
public class ScoreUI
{
    public Image BG;
    public Text Text;
    public Image MultiplierBG;
    public Image MultiplierFG;
    public Text MultiplierText;
}

/// <summary>
/// Parts of the mission bar; the active state of missionObj gates the controller's mission setters.
/// </summary>
[Serializable]
public class MissionUI
{
    public GameObject missionObj;
    public Text title;
    public Image iconCheck;
    public Image iconRocket;
    public Image iconFailed;
    public GameObject missionStatsObj;
    public GameObject statTimeLeft;
    public GameObject statNearPass;
    public GameObject wrongLaneTime;
}
