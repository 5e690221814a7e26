// Stand-ins for outside camera image effects, BlurEffect and TwirlEffect (the effects UnderwaterEffects turns on under water by default; not those effects' code): components on the player's camera. They render nothing.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
}

public class TwirlEffect : MonoBehaviour
{
}
