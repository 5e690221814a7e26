// Stand-in for an outside leg-animation package's LegController (not that package's code): holds the character's legs for LegAnimator and FootPrints.
using System;
using UnityEngine;

public class LegController : MonoBehaviour
{
    [Serializable]
    public class Leg
    {
        public Transform ankle;
    }

    // Leg 0 is the left and leg 1 the right foot (FootPrints reads them so).
    public Leg[] legs = new Leg[0];
}
