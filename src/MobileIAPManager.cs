/*
 * Sets up Unity IAP with six consumable gem packs, starts purchases by a numeric bundle id from 1
 * to 6, and sends each store purchase to a server for receipt confirmation before finishing it.
 * The store controller and extension provider are static and only become usable after
 * UnityPurchasing calls OnInitialized, so buying, restoring and price lookup depend on
 * initialization having finished. A purchase runs from BuyConsumable through InitiatePurchase to
 * ProcessPurchase, which leaves known products pending until OnAndroidPaymentConfirmation receives
 * status 200 and confirms them.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using I2.Loc;

public class MobileIAPManager : Renvevo.Singleton<MobileIAPManager>, IStoreListener
{
    /// <summary>
    /// Static, so the store connection outlives any one instance; Start skips initialization once
    /// the controller is set.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// These ids map to bundle numbers 1 to 6 through GetStringBundleFromInt and
    /// GetIntBundleFromString, and both tables must stay in step.
    /// </summary>
    public const string IAP_GEM_HANDFUL = "gem_pack_small";
    public const string IAP_GEM_HEAP = "gem_pack_pile";
    public const string IAP_GEM_BAG = "gem_pack_bag";
    public const string IAP_GEM_BUCKET = "gem_pack_bucket";
    public const string IAP_GEM_CAULDRON = "gem_pack_cauldron";
    public const string IAP_GEM_CHARIOT = "gem_pack_chariot";

    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }              
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
            return;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // The Apple App Store id given for each product is the same string as its generic id.
        builder.AddProduct(IAP_GEM_HANDFUL, ProductType.Consumable, new IDs()
        {
            { IAP_GEM_HANDFUL, AppleAppStore.Name}
        });
        builder.AddProduct(IAP_GEM_HEAP, ProductType.Consumable, new IDs()
        {
            { IAP_GEM_HEAP, AppleAppStore.Name}
        });
        builder.AddProduct(IAP_GEM_BAG, ProductType.Consumable, new IDs()
        {
            { IAP_GEM_BAG, AppleAppStore.Name}
        });
        builder.AddProduct(IAP_GEM_BUCKET, ProductType.Consumable, new IDs()
        {
            { IAP_GEM_BUCKET, AppleAppStore.Name}
        });
        builder.AddProduct(IAP_GEM_CAULDRON, ProductType.Consumable, new IDs()
        {
            { IAP_GEM_CAULDRON, AppleAppStore.Name}
        });
        builder.AddProduct(IAP_GEM_CHARIOT, ProductType.Consumable, new IDs()
        {
            { IAP_GEM_CHARIOT, AppleAppStore.Name}
        });
        // Initialization is asynchronous: the references are set only when OnInitialized runs, and
        // on failure OnInitializeFailed only logs, leaving the manager uninitialized.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyConsumable(int bundleID)
    {
        // Example: 3 maps to "gem_pack_bag"; 0, 7 or any other number gives null and only logs.
        string stringBundleID = GetStringBundleFromInt(bundleID);
        if (stringBundleID != null)
        {
            BuyProductID(stringBundleID);
        } else
        {
            Debug.Log("IAP : Wrong bundle id => " + bundleID);
        }        
    }

    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            // Unknown ids and products the store reports as unavailable are refused with a log,
            // not an exception.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Ids missing from the table give -1.
        int bundleId = GetIntBundleFromString(args.purchasedProduct.definition.id);
        if (bundleId != -1)
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));            
            // The receipt goes out with the user token and the bundle number as text; returning
            // Pending keeps the transaction open in the store until ConfirmPendingPurchase is
            // called after the server answers.
            Renvevo.Api.ApiConnection.Payment.AskAndroidReceiptConfirmation(Renvevo.Main.UserData.token, "" + bundleId, args.purchasedProduct.receipt, OnAndroidPaymentConfirmation);
            return PurchaseProcessingResult.Pending; 
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            // Unrecognized products are completed at once so they don't stay pending.
            return PurchaseProcessingResult.Complete;
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// bundleID must be a boxed int, since it is cast with (int); errorCode defaults to -1, and
    /// only 200 counts as success.
    /// </summary>
    public void OnAndroidPaymentConfirmation(object bundleID, int errorCode = -1)
    {
        if (errorCode == 200)
        {
            Debug.Log("IAP budleID post server : " + (int)bundleID + " => " + GetStringBundleFromInt((int)bundleID));
            // The product is looked up again from the number passed back and is confirmed only
            // after the profile reload and toast are started.
            var product = m_StoreController.products.WithID(GetStringBundleFromInt((int)bundleID));

            //update profile to get new gold user ammount
            Renvevo.Main.LoadProfile(null);
            Renvevo.ToastManager.Instance.ShowToast(LocalizationManager.GetTermTranslation("CONGRATULATION, bundle bought"), 2.0f, false);
            m_StoreController.ConfirmPendingPurchase(product);
        }
        else
        {
            // On any other code the purchase isn't confirmed and stays pending.
            Debug.LogError("IAP : Server error , could not confirm pending purchase for bundle id because of error [" + errorCode + "]");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring is attempted only on iPhone and macOS players, through the Apple extension,
        // and its callback only logs the result.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }    

    private string GetStringBundleFromInt(int intId)
    {
        string stringBundleID = null;
        switch (intId)
        {
            case 1:
                stringBundleID = IAP_GEM_HANDFUL;
                break;
            case 2:
                stringBundleID = IAP_GEM_HEAP;
                break;
            case 3:
                stringBundleID = IAP_GEM_BAG;
                break;
            case 4:
                stringBundleID = IAP_GEM_BUCKET;
                break;
            case 5:
                stringBundleID = IAP_GEM_CAULDRON;
                break;
            case 6:
                stringBundleID = IAP_GEM_CHARIOT;
                break;
        }
        return stringBundleID;
    }

    private int GetIntBundleFromString(string stringID)
    {
        int idBundle = -1;
        switch (stringID)
        {
            case IAP_GEM_HANDFUL:
                idBundle = 1;
                break;
            case IAP_GEM_HEAP:
                idBundle = 2;
                break;
            case IAP_GEM_BAG:
                idBundle = 3;
                break;
            case IAP_GEM_BUCKET:
                idBundle = 4;
                break;
            case IAP_GEM_CAULDRON:
                idBundle = 5;
                break;
            case IAP_GEM_CHARIOT:
                idBundle = 6;
                break;
        }
        return idBundle;
    }

    public string GetBundleLocalPriceString(int bundleID)
    {
        // Only 1 to 6 pass, and the store controller must already be initialized.
        if (bundleID > 0 && bundleID < 7)
        {
            // The price is read by position bundleID - 1 in products.all, so bundle 3 reads index
            // 2; this relies on that list keeping the order in which InitializePurchasing added
            // the products.
            return m_StoreController.products.all[(bundleID-1)].metadata.localizedPriceString;
        }
        else
        {
            Debug.LogError("IAP GetBundleLocalPrice(" + bundleID + ") : bundle id error, could not retrieve price for id : " + bundleID);
            return "ERROR";
        }        
    }    
}
