using UnityEngine;

// Its AudioSources sit on GameController.SoundGameObject, so that turning the sound off silences them.
public class SoundController : MonoBehaviour
{
    public AudioSource PurchaseUpgradeSound;
    public AudioSource OpenShopPanelSound;

    public void PlayPurchaseUpgradeSound() {
        PurchaseUpgradeSound.Play ();
    }

    public void PlayOpenShopPanelSound() {
        OpenShopPanelSound.Play ();
    }
}
