/*
 * A MonoBehaviour with one static int counter, shared by every instance.
 */
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public static int gameoverCounter;
}
