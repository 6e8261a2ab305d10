using UnityEngine;

/// <summary>
/// Reads a d6 (also d6p and dF) result from its resting X and Z angles; Y is never consulted.
/// </summary>
public class Die_d6 : Die
{
    /// <summary>
    /// Parses the roll of a d6 die, using its angle (rotation around each axis) vectors.
    /// </summary>
    /// <param name='dieAngles'>
    /// The stored angles of the die.
    /// </param>
    public override int dieVal(Vector3 dieAngles, int accuracy)
    {
        Vector3 dA = dieAngles;
        int acc = accuracy;

        // Lying on face 3 or 4, X is near 90 or 270 and Z near 0 or 180.
        if( Mathf.Abs( Mathf.Round(dA.z*10) ) < acc || Mathf.Abs( Mathf.Round(dA.z*10) - 3600 ) < acc || Mathf.Abs( Mathf.Round(dA.z*10) - 1800 ) < acc )
        {
            if( Mathf.Abs( Mathf.Round(dA.x*10) - 900 ) < acc )
            {
                return 3;
            }
            if( Mathf.Abs( Mathf.Round(dA.x*10) - 2700 ) < acc )
            {
                return 4;
            }
        }
        // X near 0 and near 360 are the same upright pose; Z then tells which side is up.
        if( Mathf.Abs( Mathf.Round(dA.x*10) ) < acc || Mathf.Abs( Mathf.Round(dA.x*10) - 3600 ) < acc )
        {
            if( Mathf.Abs( Mathf.Round(dA.z*10) ) < acc || Mathf.Abs( Mathf.Round(dA.z*10) - 3600 ) < acc )
            {
                return 1;
            }
            if( Mathf.Abs( Mathf.Round(dA.z*10) - 900 ) < acc )
            {
                return 2;
            }
            if( Mathf.Abs( Mathf.Round(dA.z*10) - 1800 ) < acc )
            {
                return 6;
            }
            if( Mathf.Abs( Mathf.Round(dA.z*10) - 2700 ) < acc )
            {
                return 5;
            }
        }
        // No known orientation within tolerance, for example a die still leaning on an edge.
        return -1;
    }
}
