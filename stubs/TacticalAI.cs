// Stand-in for the TacticalAI package, which is not to be had here: the component that marks the
// player as a target for the enemies; it does nothing else.
using UnityEngine;

namespace TacticalAI {
    public class TargetScript : MonoBehaviour { }
}
