// Stand-in for the Invector third-person shooter template, which is not to be had here: the
// player's controller, item manager and weapon, with only the members the mission scripts use.
using UnityEngine;

namespace Invector.CharacterController {
    public class vThirdPersonController : MonoBehaviour {
        public int maxHealth;
    }
}

namespace Invector.ItemManager {
    public class vItemManager : MonoBehaviour { }

    public class vShooterWeapon : MonoBehaviour {
        public int ammo;

        public void AddAmmo(int amount) {
            ammo += amount;
        }
    }
}
