// Stand-in for an outside camera image effect, PauseMenuEffect (the pause filter MainMenu.pauseFilterEffect names; not that effect's code): a component on the player's camera that the game turns on while paused. It renders nothing.
using UnityEngine;

public class PauseMenuEffect : MonoBehaviour
{
}
