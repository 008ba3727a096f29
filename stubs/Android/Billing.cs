// Stand-in for the Android plugin's Google Play billing (the plugin and the store cannot be had here): the store connects
// and answers every purchase and consume unpaid (a failed result) unless a test sets PayForTests; each call prints what it was asked.
using System;
using System.Collections.Generic;
using DG.Tweening;
using SA.Common.Pattern;
using UnityEngine;

public class AndroidInAppPurchaseManager : Singleton<AndroidInAppPurchaseManager>
{
    public static bool PayForTests;

    public static event Action<BillingResult> ActionBillingSetupFinished, ActionRetrieveProducsFinished, ActionProductPurchased,
        ActionProductConsumed;

    public Inventory Inventory { get; } = new Inventory();

    public void AddProduct(string sku) => Debug.Log($"Billing: product {sku} added");

    public void LoadStore()
    {
        Debug.Log("Billing: store connected");
        ActionBillingSetupFinished?.Invoke(new BillingResult(true, null));
    }

    public void RetrieveProducDetails()
    {
        Debug.Log($"Billing: product details asked, {Inventory.Purchases.Count} owned");
        // The plugin answers from Java on a later frame (the caller subscribes after this call): the next tween step.
        DOTween.Sequence().OnComplete(() => ActionRetrieveProducsFinished?.Invoke(new BillingResult(true, null)));
    }

    public void Purchase(string sku)
    {
        Debug.Log($"Billing: purchase {sku}, {(PayForTests ? "paid" : "unpaid")}");
        var purchase = new GooglePurchaseTemplate { SKU = sku };
        if (PayForTests)
        {
            Inventory.Purchases.Add(purchase);
        }
        // This is answered at once inside the call, unlike the plugin's later answer, so
        // subscribers must be attached beforehand.
        ActionProductPurchased?.Invoke(new BillingResult(PayForTests, purchase));
    }

    public void Consume(string sku)
    {
        var owned = PayForTests ? Inventory.Purchases.Find(p => p.SKU == sku) : null;
        Debug.Log($"Billing: consume {sku}, {(owned != null ? "paid" : "unpaid")}");
        Inventory.Purchases.Remove(owned);
        ActionProductConsumed?.Invoke(new BillingResult(owned != null, owned ?? new GooglePurchaseTemplate { SKU = sku }));
    }
}

public class Inventory
{
    public List<GooglePurchaseTemplate> Purchases { get; } = new List<GooglePurchaseTemplate>();
}

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class BillingResult
{
    public BillingResult(bool isSuccess, GooglePurchaseTemplate purchase)
    {
        this.isSuccess = isSuccess;
        this.purchase = purchase;
    }

    public bool isSuccess { get; }

    public GooglePurchaseTemplate purchase { get; }
}
