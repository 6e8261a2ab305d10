using UnityEngine;


/// <summary>
/// Reads a d4 result from its resting X and Z angles; Y is never consulted, so spin about the
/// vertical axis does not change the face.
/// </summary>
public class Die_d4 : Die
{
    /// <summary>
    /// Parses the roll of a d4 die, using its angle (rotation around each axis) vectors.
    /// </summary>
    /// <param name='dieAngles'>
    /// The stored angles of the die.
    /// </param>
    public override int dieVal(Vector3 dieAngles, int accuracy)
    {
        Vector3 dA = dieAngles;
        int acc = accuracy;
			
        // Angles are compared in tenths of a degree after rounding, so 54.7 degrees becomes 547
        // and a tolerance of 5 accepts 54.3 through 55.1.
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 547 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 1800 ) < acc )
        {
            return 1;
        }
        // X near 0 and near 360 are both accepted because the same upright pose can report either
        // end of the angle range.
        if( Mathf.Abs( Mathf.Round(dA.x*10) ) < acc || Mathf.Abs( Mathf.Round(dA.x*10) - 3600 ) < acc )
        {
                if( Mathf.Abs( Mathf.Round(dA.z*10) - 3053 ) < acc) 
                {
                    return 2;
                }
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 3053 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 1800 ) < acc )
        {
            return 3;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) ) < acc || Mathf.Abs( Mathf.Round(dA.x*10) - 3600 ) < acc )
        {
                if( Mathf.Abs( Mathf.Round(dA.z*10) - 547 ) < acc) 
                {
                    return 4;
                }
        }
        // No known orientation within tolerance, for example a die still leaning on an edge or
        // another object.
        return -1;
    }
}
