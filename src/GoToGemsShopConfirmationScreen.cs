using System.Collections.Generic;
using UnityEngine;

//Confirm the user wants to take the time & money to visit the gems shop

public class GoToGemsShopConfirmationScreen : MonoBehaviour
{
    /// <summary>
    /// Starts empty so a screen that never calls Init still passes a non-null source.
    /// </summary>
    private string m_source = string.Empty;

    public void Init(string source)
    {
        m_source = source;
    }

    //Called by the dialog's 'yes' button
    public void EnterGemsScreen()
    {
        //We can't go to the gems shop until we know what gems we're able to buy
        MessageDialog.Show(Localization.Get("TEXT_IAP_Store_Connecting"), 0f, false, null);

        //Go and wait for the facts from the app store
        PurchaseController.Instance().EnterPurchaseScreen(BillingReady, m_source);
    }

    //Callback from PurchaseController.EnterPurchaseScreen
    private void BillingReady(List<string> availableProducts)
    {
        // Null and an empty list are treated the same: nothing can be bought, so the shop is not
        // opened and the error closes itself after 3 seconds.
        if (availableProducts == null || availableProducts.Count == 0)
        {
            //Connection problems?
            MessageDialog.Show(Localization.Get("TEXT_IAP_Store_Unavailable"), 3.0f, true);
        }
        else
        {
            //Store the list of avaialble IAP on the shop screen, and switch to it
            if (FEScreenManager.Instance().IsAtScreen("MessageDialog"))
            {
                // Only pop the "connecting" dialog if it is still on top, so another screen is
                // never popped by mistake.
                FEScreenManager.Instance().PopScreen();
            }
            ShopGemsScreen screen = FEScreenManager.Instance().FindScreenComponent<ShopGemsScreen>("ShopGems");
            // The shop must hold the product list before the transition starts.
            screen.Init(availableProducts, false);
            FEScreenManager.Instance().TransitionToNewScreen("ShopGems");
        }
    }
}
