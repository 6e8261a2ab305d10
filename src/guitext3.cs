using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using Path = System.IO.Path;
using UnityEngine;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class guitext3 : MonoBehaviour
{

    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public static int diceNum = 1;
    string currentFont = "hollow";

}
