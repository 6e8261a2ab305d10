/*
 * Reads a twenty-sided die's face value from its resting x and z Euler angles, overriding dieVal
 * from Die. Each angle is multiplied by 10 and rounded so it can be compared, in tenths of a
 * degree, against a reference pair held for each face. A face matches when both differences are
 * below acc. Faces are tested from 1 to 20 and the first match returns; if none match, the result
 * is -1.
 */
using UnityEngine;

// Class for the d20 die.
public class Die_d20 : Die
{
	
	/// <summary>
	/// Parses the roll of a d20 die, using its angle (rotation around each axis) vectors.
	/// </summary>
	/// <param name='dieAngles'>
	/// The stored angles of the die.
	/// </param>
	public override int dieVal(Vector3 dieAngles, int accuracy)
	{
        Vector3 dA = dieAngles;
        int acc = accuracy;
		
		// With acc 30, x 35.1 and z 134.9 become 351 and 1349. These differ from 353 and 1350 by 2
		// and 1, so the die reads 1.
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 353 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 1350 ) < acc )
		{
			return 1;
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 2909 ) < acc)
		{
            if( Mathf.Abs( Mathf.Round(dA.z*10) ) < acc || Mathf.Abs( Mathf.Round(dA.z*10) - 3600 ) < acc)
            {
                return 2;
            }
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 353 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 2250 ) < acc )
		{
			return 3;
		}
		// Faces 4, 7, 14 and 17 all need x near 0 or 360 and are told apart only by z. The 0 and
		// 3600 tests cover the same orientation on either side of the wrap.
		if( Mathf.Abs(Mathf.Round(dA.x*10)) < acc || Mathf.Abs( Mathf.Round(dA.x*10) - 3600 ) < acc)
		{
            if( Mathf.Abs( Mathf.Round(dA.z*10) - 209 ) < acc  )
            {
                return 4;
            }
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 3391 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 900 ) < acc )
		{
			return 5;
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 353 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 3150 ) < acc )
		{
			return 6;
		}
		if( Mathf.Abs(Mathf.Round(dA.x*10)) < acc || Mathf.Abs( Mathf.Round(dA.x*10) - 3600 ) < acc)
		{
            if( Mathf.Abs( Mathf.Round(dA.z*10) - 1591 ) < acc  )
            {
                return 7;
            }
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 3391 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 2700 ) < acc )
		{
			return 8;
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 2909 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 1800 ) < acc )
		{
			return 9;
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 3247 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 2250 ) < acc )
		{
			return 10;
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 353 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 450 ) < acc )
		{
			return 11;
		}
		// Face 12 accepts z near 0 or 360, while face 19 shares this x of 691 and needs z near
		// 1800. Faces 2 and 9 split the same way at x 2909.
		if( Mathf.Abs(Mathf.Round(dA.x*10) - 691) < acc)
		{
            if(Mathf.Abs( Mathf.Round(dA.z*10) ) < acc || Mathf.Abs( Mathf.Round(dA.z*10) - 3600 ) < acc)
            {
                return 12;
            }
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 209 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 900 ) < acc )
		{
			return 13;
		}
		if( Mathf.Abs(Mathf.Round(dA.x*10)) < acc || Mathf.Abs( Mathf.Round(dA.x*10) - 3600 ) < acc)
		{
            if( Mathf.Abs( Mathf.Round(dA.z*10) - 3391 ) < acc )
            {
                return 14;
            }
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 3247 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 1350 ) < acc )
		{
			return 15;
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 209 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 2700 ) < acc )
		{
			return 16;
		}
		if( Mathf.Abs(Mathf.Round(dA.x*10)) < acc || Mathf.Abs( Mathf.Round(dA.x*10) - 3600 ) < acc)
		{
            if( Mathf.Abs( Mathf.Round(dA.z*10) - 2009 ) < acc )
            {
                return 17;
            }
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 3247 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 450 ) < acc )
		{
			return 18;
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 691 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 1800 ) < acc )
		{
			return 19;
		}
		if( Mathf.Abs( Mathf.Round(dA.x*10) - 3247 ) < acc && Mathf.Abs( Mathf.Round(dA.z*10) - 3150 ) < acc )
		{
			return 20;
		}
		// An acc of zero or below leaves every test false, so such calls always end here.
		return -1;
	}
}
