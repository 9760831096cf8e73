/*
 * Drives a swipe-spun spinner: a mouse press and release sets a torque from the swipe length, and
 * each swipe uses up one of maxSpins. Once no swipes remain, input is locked until the spinner
 * slows, then game over is raised and the swipes are refilled. Each frame it also adds up rotation
 * into a full-turn count and saves a new best count through PPM. It also publishes a scaled
 * angular velocity in a static field that the shop's level bar reads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpinnerControl : MonoBehaviour
{
    [Header("Managers")]
    public TextManager TM;
    public GameController GC;
    public PlayerPrefsManager PPM;

    [Header("Spin Settings")]
    public float speedCoef;
    public int maxSpins;
    public GameObject EndSpinningButton;

    /// <summary>
    /// Rigidbody speed divided by 5 in whole units; static so other scripts, such as the shop's
    /// fill bar, can read it.
    /// </summary>
    public static int angularVelocity;
    public static int speedUpgradeCoef;
    float angularDrag;
    public static int swipesLeft;
    public static int spinCounter;
    public static int bestSpinAmount = 0;
    public static bool canSpin = false;
    Vector2 initialPos, finalPos, refVelocityForSmoothDamp; //temprorary vectors for swipe velocity vector
    float force;

    Rigidbody2D thisRigidbody;

    /// <summary>
    /// Makes SetGameover run once per round; Start clears it.
    /// </summary>
    public static bool gameoverSet = false;

    [Header("Spin Counter Variables")]
    float totalRotation = 0;
    Vector3 lastPoint;
    public int nrOfRotations { get { return ((int)totalRotation / 360); } }
    void Start()
    {
        thisRigidbody = GetComponent<Rigidbody2D>();
        angularDrag = thisRigidbody.angularDrag;
        swipesLeft = maxSpins;
        canSpin = true;
        // Reference direction for counting turns, with y dropped before comparing.
        lastPoint = transform.TransformDirection(Vector3.right);
        lastPoint.y = 0;
        spinCounter = 0;
        gameoverSet = false;
        bestSpinAmount = PPM.LoadBestSpinAmount();
    }

    void Update()
    {
        //If spin is over and the spin to end reward button has not been shown yet
        if (GameController.GameState == GameController.State.GAME && !EndSpinningButton.activeSelf && swipesLeft == 0)
            EndSpinningButton.SetActive(true);
        else if (swipesLeft > 0)
            EndSpinningButton.SetActive(false);

        Vector3 curDirection = transform.TransformDirection(Vector3.right);
        curDirection.y = 0;

        // Vector3.Angle is never negative, so the sign of the cross product's y sets the direction
        // of the turn.
        float turnAngle = Vector3.Angle(lastPoint, curDirection);
        if (Vector3.Cross(lastPoint, curDirection).y < 0)
        {
            turnAngle *= -1;
        }
        totalRotation += turnAngle;
        lastPoint = curDirection;
        // Whole turns come from integer division, e.g. totalRotation 725 gives 2; a new best is
        // saved as soon as it is passed.
        spinCounter = (int)totalRotation / 360;
        if (bestSpinAmount < spinCounter)
        {
            bestSpinAmount = spinCounter;
            PPM.SaveBestSpinAmount(bestSpinAmount);
        }

        // Copied only while positive, so otherwise it keeps its last value; the float is truncated
        // before dividing, e.g. 742.9 gives 742 / 5 = 148.
        if (thisRigidbody.angularVelocity > 0)
            angularVelocity = (int)thisRigidbody.angularVelocity / 5;


        if (swipesLeft == 0)
        {
            canSpin = false;      //Make spinner unswipable
            // Game over waits until the stored speed drops below 1, then refills the swipes and
            // sets rotation back to zero.
            if (angularVelocity < 1 && !gameoverSet)
            {
                GC.SetGameover();
                gameoverSet = true;
                ResetSwipesLeft();
                totalRotation = 0f;

            }
        }
            

        // Swipes are ignored while the offline earnings panel is open.
        if (canSpin && !RestlessEarningManager.offlineEarningPanelActive)
        {
            if (Input.GetMouseButtonDown(0))
                initialPos = Input.mousePosition;
            else if (Input.GetMouseButton(0))
            {
            }
            else if (Input.GetMouseButtonUp(0))
            {
                finalPos = Input.mousePosition;
                // Force is the swipe length in screen pixels; the swipe direction is not used.
                force = Vector2.Distance(initialPos, finalPos);
                Spin();
            }


        }
    }

    void Spin()
    {
        var upgradeAmount = UpgradeManager.speedMultiplier;
        // e.g. speedCoef 1 with an upgrade of 35 gives 1 + 35 / 70 = 1.5.
        var finalSpeedCoef = speedCoef + upgradeAmount / 70f;

        var greaseAmount = UpgradeManager.greaseMultiplier;
        float finalAngularDrag;
        // Grease lowers drag by a percentage, with a floor of 0.05: drag 0.5 with grease 20 gives
        // 0.4, while grease 95 would give 0.025 and is raised to 0.05.
        if (angularDrag * (1 - greaseAmount / 100f) > 0.05f)
            finalAngularDrag = angularDrag * (1 - greaseAmount / 100f);
        else
            finalAngularDrag = 0.05f;

        thisRigidbody.angularDrag = finalAngularDrag;
        thisRigidbody.AddTorque(force * finalSpeedCoef);
        // Reaching 0 here makes Update lock input and show EndSpinningButton.
        swipesLeft -= 1;
        TM.UpdateGameTexts();
    }
    public void ResetSwipesLeft()
    {
        swipesLeft = maxSpins;
    }

    public void EndSpinning()
    {
        // A drag of 50 stops the spinner quickly so that Update's game-over check follows, then
        // the activity's showInterstitial method is called through JNI.
        thisRigidbody.angularDrag = 50;
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("showInterstitial");
    }

}
