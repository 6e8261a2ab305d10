/*
 * Maps a twelve-sided die's resting orientation to the face value it shows, overriding dieVal from
 * Die. The x and z Euler angles are scaled to tenths of a degree, rounded, and compared against
 * one reference pair per face. The y angle is never read. Checks run in order and the first match
 * returns, with -1 when nothing matches.
 */
using UnityEngine;


public class Die_d12 : Die
{
    /// <summary>
    /// Parses the roll of a d12 die, using its angle (rotation around each axis) vectors.
    /// </summary>
    /// <param name='dieAngles'>
    /// The stored angles of the die.
    /// </param>
    public override int dieVal(Vector3 dieAngles, int accuracy)
    {
        Vector3 dA = dieAngles;
        int acc = accuracy;
        // Each window reaches acc tenths of a degree on either side. With acc 20, an x of 358.7
        // rounds to 3587, which is 13 from 3600, so it passes the wrap-around test just as an x of
        // 1.1 (11) passes the test against zero.
        if( Mathf.Abs(Mathf.Round(dA.x*10)) < acc || Mathf.Abs( Mathf.Round(dA.x*10) - 3600 ) < acc)
        {
            if( Mathf.Abs( Mathf.Round(dA.z*10) ) < acc || Mathf.Abs( Mathf.Round(dA.z*10) - 3600 ) < acc)
            {
                return 1;
            }
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 3440 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 2423 ) < acc )
        {
            return 2;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 3440 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 1177 ) < acc )
        {
            return 3;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 634 ) < acc)
        {
            if( Mathf.Abs( Mathf.Round(dA.z*10) ) < acc || Mathf.Abs( Mathf.Round(dA.z*10) - 3600 ) < acc)
            {
                return 4;
            }
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 3136 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 496 ) < acc  )
        {
            return 5;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 3136 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 3104 ) < acc  )
        {
            return 6;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 464 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 1304 ) < acc  )
        {
            return 7;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 464 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 2296 ) < acc  )
        {
            return 8;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 2966 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 1800 ) < acc  )
        {
            return 9;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 160 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10)- 2977 ) < acc  )
        {
            return 10;
        }
        if( Mathf.Abs( Mathf.Round(dA.x*10) - 160 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 623 ) < acc  )
        {
            return 11;
        }
        // This branch shares its x test with face 1 and differs only in z, so z near 180 degrees
        // reads 12 while z near 0 or 360 reads 1.
        if( Mathf.Abs(Mathf.Round(dA.x*10)) < acc || Mathf.Abs( Mathf.Round(dA.x*10) - 3600 ) < acc)
        {
            if( Mathf.Abs( Mathf.Round(dA.z*10) - 1800 ) < acc )
            {
                return 12;
            }
        }
        // Any acc of zero or less also ends here, since an absolute difference is never below
        // zero.
        return -1;
    }
}
