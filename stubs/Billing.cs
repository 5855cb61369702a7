// Stand-in for the in-app billing plug-in: nothing is charged, and every purchase answers unpaid
// (PurchaseFailed). Only a test's own call to PurchaseSuccessful stands for a paid answer.
using UnityEngine;

public interface IGSSInAppPurchases {
    void PurchaseSuccessful(string id);
    void PurchaseFailed(string id);
}

public class PELDERIXInAppPurchases : MonoBehaviour {
    public static PELDERIXInAppPurchases instance;
    public SKU[] SKUS;

    public class SKU {
        public string ID;
    }

    private void Awake() {
        instance = this;
    }

    public static void PurchaseItem(string id, IGSSInAppPurchases listener) {
        Debug.Log("Billing: purchase of " + id + " asked for; answered unpaid");
        listener.PurchaseFailed(id);
    }
}
