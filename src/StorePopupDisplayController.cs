using TMPro;
using UnityEngine;

/// <summary>
/// Fills in store prices and bought states each time the popup is enabled.
/// </summary>
public class StorePopupDisplayController : MonoBehaviour
{
    public GameObject doubleCoinButtonGreen;

    public GameObject doubleCoinButtonGrey;

    public GameObject doubleCoinPrice;

    public GameObject doubleCoinAcquiredText;

    public GameObject noAdsButtonGreen;

    public GameObject noAdsButtonGrey;

    public GameObject noAdsPrice;

    public GameObject noAdsAcquiredText;

    public BoxCollider2D noAdsButtonCollider;

    public BoxCollider2D doubleCoinButtonCollider;

    public TextMeshPro smallCoinPackPriceText;

    public TextMeshPro largeCoinPackPriceText;

    public TextMeshPro noAdsPriceText;

    public TextMeshPro doubleCoinPriceText;

    //Since store popup and offers popup uses same prefab, disable and enable functions has been utilized so it doent' get stacked

    private void OnEnable()
    {
        //the popup is store popup - not offers popup - therefore double coin button and no ads button requires configuration.
        if (gameObject.name == "Popup_Store")
        {
            // Only an object named exactly "Popup_Store" gets these buttons set, so renaming it
            // skips them. Other popups update only the coin packs.
            SetDoubleCoinButton();
            SetNoAdsButton();
            //set both for store popup
        }
        SetSmallCoinPackButton();
        SetLargeCoinPackButton();
        //these two lines needed in any case, both popup cases.
    }

    private void SetNoAdsButton()
    {
        // showAds false means no-ads was bought, while doubleCoins true means double coins was
        // bought; the two flags run in opposite senses.
        if (!GameManager.instance.showAds)
        {
            DisableNoAdsButton();
        }
        else
        {
            EnableNoAdsButton();
        }
    }

    private void EnableNoAdsButton()
    {
        //dynamic pricing is utilized because app may be available locally or globally, so the store prices converts the price to the correct local currency
        if (IAPManager.instance.GetProductPrice(IAPManager.noAds_NonConsumable) != null)
        {
            noAdsPriceText.text = IAPManager.instance.GetProductPrice(IAPManager.noAds_NonConsumable);
        }
        else
        {
            // Shown whenever no price string is returned for the product.
            noAdsPriceText.text = "N/A";
        }

        // The collider is not enabled here, so one turned off by DisableNoAdsButton stays off for
        // this object.
        noAdsButtonGreen.SetActive(true);

        noAdsPrice.SetActive(true);

        noAdsButtonGrey.SetActive(false);

        noAdsAcquiredText.SetActive(false);
    }

    private void DisableNoAdsButton()
    {
        noAdsButtonGreen.SetActive(false);

        noAdsPrice.SetActive(false);

        noAdsButtonGrey.SetActive(true);

        noAdsAcquiredText.SetActive(true);

        noAdsButtonCollider.enabled = false;
    }

    private void SetDoubleCoinButton()
    {
        if (GameManager.instance.doubleCoins)
        {
            DisableDoubleCoinsButton();
        }
        else
        {
            EnableDoubleCoinsButton();
        }
    }

    private void EnableDoubleCoinsButton()
    {
        //dynamic pricing is utilized because app may be available locally or globally, so the store prices converts the price to the correct local currency
        if (IAPManager.instance.GetProductPrice(IAPManager.doubleCoins_NonConsumable) != null)
        {
            doubleCoinPriceText.text = IAPManager.instance.GetProductPrice(IAPManager.doubleCoins_NonConsumable);
        }
        else
        {
            doubleCoinPriceText.text = "N/A";
        }

        // As with no-ads, doubleCoinButtonCollider is not re-enabled here.
        doubleCoinButtonGreen.SetActive(true);

        doubleCoinPrice.SetActive(true);

        doubleCoinButtonGrey.SetActive(false);

        doubleCoinAcquiredText.SetActive(false);
    }

    private void DisableDoubleCoinsButton()
    {
        doubleCoinButtonGreen.SetActive(false);

        doubleCoinPrice.SetActive(false);

        doubleCoinButtonGrey.SetActive(true);

        doubleCoinAcquiredText.SetActive(true);

        doubleCoinButtonCollider.enabled = false;
    }

    private void SetSmallCoinPackButton()
    {
        //dynamic pricing is utilized because app may be available locally or globally, so the store prices converts the price to the correct local currency
        if (IAPManager.instance.GetProductPrice(IAPManager.coinPackSmall_Consumable) != null)
        {
            smallCoinPackPriceText.text = IAPManager.instance.GetProductPrice(IAPManager.coinPackSmall_Consumable);
        }
        else
        {
            smallCoinPackPriceText.text = "N/A";
        }
    }

    private void SetLargeCoinPackButton()
    {
        //dynamic pricing is utilized because app may be available locally or globally, so the store prices converts the price to the correct local currency
        if (IAPManager.instance.GetProductPrice(IAPManager.coinPackLarge_Consumable) != null)
        {
            largeCoinPackPriceText.text = IAPManager.instance.GetProductPrice(IAPManager.coinPackLarge_Consumable);
        }
        else
        {
            largeCoinPackPriceText.text = "N/A";
        }
    }
}
