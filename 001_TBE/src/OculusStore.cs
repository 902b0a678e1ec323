/*
 * Wraps the Oculus Platform entitlement and in-app purchase calls. init starts the platform and
 * checks entitlement. Only when that succeeds does it request product details for the SKUs
 * registered through addSKU and the user's purchases. isReady turns true once all three requests
 * have succeeded. buyProduct opens checkout, and its outcome is polled through getPurchaseState;
 * price and ownership lookups read the lists the callbacks stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;

public class OculusStore : MonoBehaviour
{
    public enum PurchaseState
    {
        PURCHASE_STATE_DEFAULT = 0,
        PURCHASE_STATE_INITIATED,
        PURCHASE_STATE_SUCCESS,
        PURCHASE_STATE_ERROR
    }

    public bool m_Debug = false;
    private ProductList mProductList;
    private PurchaseList mPurchaseList;
    private List<string> mPurchaseListDebug;
    /// <summary>
    /// These three flags are set only by successful callbacks; an error leaves its flag false, so
    /// isReady stays false.
    /// </summary>
    private bool mIsUserEntitled = false;
    private bool mProductsRetreived = false;
    private bool mPurchasesRetreived = false;
    private List<string> mSKUList;
    /// <summary>
    /// INITIATED lasts from buyProduct until the checkout callback; SUCCESS and ERROR are handed
    /// out once by getPurchaseState.
    /// </summary>
    private PurchaseState mPurchaseState = PurchaseState.PURCHASE_STATE_DEFAULT;

    void Awake()
    {
        mSKUList = new List<string>();
        mPurchaseListDebug = new List<string>();
    }

    public void init()
    {
        Core.Initialize();
        Entitlements.IsUserEntitledToApplication().OnComplete(isUserEntitledToApplicationCallback);
    }

    /// <summary>
    /// SKUs must be added before the entitlement callback fires, because getProductList copies the
    /// list at that moment; duplicates are kept.
    /// </summary>
    public void addSKU(string sku)
    {
        mSKUList.Add(sku);
    }

    public bool isReady()
    {
        return mIsUserEntitled && mPurchasesRetreived && mProductsRetreived;
    }

    /// <summary>
    /// Returns the formatted price of the first matching SKU, or an empty string when products are
    /// not loaded yet or the SKU is absent.
    /// </summary>
    public string getProductPrice(string sku)
    {
        if (mProductList != null)
        {
            for (int i = 0; i < mProductList.Count; i++)
            {
                if (mProductList[i].Sku.Equals(sku))
                {
                    return mProductList[i].FormattedPrice;
                }
            }
        }
        return string.Empty;
    }

    public void buyProduct(string sku)
    {
        mPurchaseState = PurchaseState.PURCHASE_STATE_INITIATED;
        IAP.LaunchCheckoutFlow(sku).OnComplete(buyProductCallback);
    }

    /// <summary>
    /// Scans every purchase without stopping at a match. It reads mPurchaseList, which only a
    /// successful purchase-list callback assigns, so it expects isReady to be true.
    /// </summary>
    public bool isProductPurchased(string sku)
    {
        bool returnVal = false;
        for (int i = 0; i < mPurchaseList.Count; i++)
        {
            if (mPurchaseList[i].Sku.Equals(sku))
            {
                returnVal = true;
            }
        }
        return returnVal;
    }

    /// <summary>
    /// After a checkout success, the first call returns SUCCESS and resets to DEFAULT, so a second
    /// call returns DEFAULT; INITIATED and DEFAULT are returned unchanged.
    /// </summary>
    public PurchaseState getPurchaseState()
    {
        switch(mPurchaseState)
        {
            case PurchaseState.PURCHASE_STATE_SUCCESS:
                mPurchaseState = PurchaseState.PURCHASE_STATE_DEFAULT;
                return PurchaseState.PURCHASE_STATE_SUCCESS;
            case PurchaseState.PURCHASE_STATE_ERROR:
                mPurchaseState = PurchaseState.PURCHASE_STATE_DEFAULT;
                return PurchaseState.PURCHASE_STATE_ERROR;
            default:
                return mPurchaseState;
        }
    }

    /// <summary>
    /// Copies the registered SKUs into the array form that GetProductsBySKU takes.
    /// </summary>
    private string[] getSKUArray()
    {
        string[] skuArray = new string[mSKUList.Count];
        for (int i = 0; i < skuArray.Length; i++)
        {
            skuArray[i] = mSKUList[i];
        }

        return skuArray;
    }

    private void getProductList()
    {
        //pull list of products from products page in oculus dev account
        IAP.GetProductsBySKU(getSKUArray()).OnComplete(getProductListCallback);
    }

    private void getPurchaseList()
    {
        //get list of current user's purchases
        IAP.GetViewerPurchases().OnComplete(getPurchaseListCallback);
    }

    /// <summary>
    /// The product and purchase requests start only after entitlement succeeds and complete
    /// independently; this outcome is logged regardless of m_Debug.
    /// </summary>
    private void isUserEntitledToApplicationCallback(Message msg)
    {
        string message = string.Empty;
        if (!msg.IsError)
        {
            mIsUserEntitled = true;
            getProductList();
            getPurchaseList();
            message = "User is entitled!";
        }
        else
        {
            message = "User is not entitled: " + msg.GetError();
        }

        Debug.Log(message);
    }

    private void getProductListCallback(Message msg)
    {
        string message = string.Empty;
        if (!msg.IsError)
        {
            mProductList = msg.GetProductList();
            mProductsRetreived = true;
            message = "Products retreived!";
        }
        else
        {
            message = "Error retreiving products: " + msg.GetError();
        }

        if(m_Debug)
        {
            Debug.Log(message);
            debugListProducts();
        }
    }

    private void getPurchaseListCallback(Message msg)
    {
        string message = string.Empty;
        if (!msg.IsError)
        {
            mPurchaseList = msg.GetPurchaseList();
            mPurchasesRetreived = true;
            message = "User purchases retreived!";
        }
        else
        {
            message = "Error retreiving user purchases: " + msg.GetError();
        }

        if(m_Debug)
        {
            Debug.Log(message);
            debugListPurchases();
        }
    }

    /// <summary>
    /// Sets the result that getPurchaseState reports. Errors log their code, HTTP code and message
    /// regardless of m_Debug, while the success line is logged only with m_Debug.
    /// </summary>
    private void buyProductCallback(Message<Purchase> msg)
    {
        string message = string.Empty;
        if(!msg.IsError)
        {
            Purchase p = msg.GetPurchase();
            mPurchaseState = PurchaseState.PURCHASE_STATE_SUCCESS;
            message = "User purchased product: " + p.Sku;
        }
        else
        {
            mPurchaseState = PurchaseState.PURCHASE_STATE_ERROR;
            Debug.Log("Error buying product: " + msg.GetError().Code + " http: " + msg.GetError().HttpCode + " msg: " + msg.GetError().Message);
        }
        
        if(m_Debug)
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// Debug dumps of the stored lists, skipped when a list has not been loaded.
    /// </summary>
    private void debugListProducts()
    {
        Debug.Log("==========================================================");
        Debug.Log("PRODUCT LIST: ");
        Debug.Log("==========================================================");
        if(mProductList != null)
        {
            for (int i = 0; i < mProductList.Count; i++ )
            {                
                Debug.Log("Product " + mProductList[i].Name + ", " + mProductList[i].Sku + ", " + mProductList[i].FormattedPrice);
            }
        }
    }

    private void debugListPurchases()
    {
        Debug.Log("==========================================================");
        Debug.Log("PURCHASE LIST: ");
        Debug.Log("==========================================================");
        if (mPurchaseList != null)
        {
            for (int i = 0; i < mPurchaseList.Count; i++)
            {
                Debug.Log("Purchase " + mPurchaseList[i].Sku);
            }
        }
    }
}
