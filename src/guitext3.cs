/*
 * Holds a static dice count and a font name, with no behaviour of its own.
 */
using UnityEngine;

public class guitext3 : MonoBehaviour
{

    public static int diceNum = 1;
    string currentFont = "hollow";

}
