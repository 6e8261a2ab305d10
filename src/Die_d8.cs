/*
 * Turns an eight-sided die's resting x and z Euler angles into its face value, overriding dieVal
 * from Die. Both angles are scaled to tenths of a degree, rounded, and matched within acc against
 * one reference pair per face; y is ignored. Faces are tested in a mixed order, and since the
 * first match returns, that order only decides the result when acc is wide enough for two windows
 * to overlap. No match gives -1.
 */
using UnityEngine;


public class Die_d8 : Die
{
    /// <summary>
    /// Parses the roll of a d8 die, using its angle (rotation around each axis) vectors.
    /// </summary>
    /// <param name='dieAngles'>
    /// The stored angles of the die.
    /// </param>
    public override int dieVal(Vector3 dieAngles, int accuracy)
    {
        Vector3 dA = dieAngles;
        int acc = accuracy;
			
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 353 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 3150 ) < acc )
        {
            return 3;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 353 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 450 ) < acc )
        {
            return 5;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 3247 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 3150 ) < acc )
        {
            return 7;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 353 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 2245 ) < acc )
        {
            return 1;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 3247 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 450 ) < acc )
        {
            return 8;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 353 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 1350 ) < acc )
        {
            return 2;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 3247 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 2250 ) < acc )
        {
            return 4;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 3247 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 1350 ) < acc )
        {
            return 6;
        }
        return -1;
    }
	
}
