using UnityEngine;

/// <summary>
/// Reads a coin (d2) result from its resting X and Z angles: flat with Z near 0 or 360 is one
/// side, with Z near 180 the other.
/// </summary>
public class Die_d2 : Die
{
    /// <summary>
    /// Parses the roll of a coin, using its angle (rotation around each axis) vectors.
    /// </summary>
    /// <param name='dieAngles'>
    /// The stored angles of the coin.
    /// </param>
    public override int dieVal(Vector3 dieAngles, int accuracy)
    {
        Vector3 dA = dieAngles;
        int acc = accuracy;

        if( Mathf.Abs( Mathf.Round(dA.x*10) ) < acc || Mathf.Abs( Mathf.Round(dA.x*10) - 3600 ) < acc )
        {
            if( Mathf.Abs( Mathf.Round(dA.z*10) ) < acc || Mathf.Abs( Mathf.Round(dA.z*10) - 3600 ) < acc )
            {
                return 1;
            }
            if( Mathf.Abs( Mathf.Round(dA.z*10) - 1800 ) < acc )
            {
                return 2;
            }
        }
        // A coin standing on its edge shows no side.
        return -1;
    }
}
