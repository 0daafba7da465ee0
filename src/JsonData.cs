/*
 * Parses a Google Play purchase receipt in three nested stages with Unity's JsonUtility: the
 * receipt gives Store, TransactionID and Payload, Payload is parsed for signature and json, and
 * json is parsed into the order fields.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

//For easy lookup of data

[Serializable]
public class JsonData
{
    public String orderId;
    public String packageName;
    public String productId;
    public Int64 purchaseTime;
    public int purchaseState;
    public String purchaseToken;
}

public class PayloadData
{
    public JsonData JsonData;

    public String signature;
    public String json;
    public static PayloadData FromJson(String json)
    {
        PayloadData pd = JsonUtility.FromJson<PayloadData>(json);
        // The json field holds JSON text rather than an object, so it needs this second parse.
        pd.JsonData = JsonUtility.FromJson<JsonData>(pd.json);
        return pd;
    } 
}

[Serializable]
public class GooglePurchase
{
    public PayloadData PayloadData;
    /// <summary>
    /// For example:
    /// {"Store":"GooglePlay","TransactionID":"1469019272226","Payload":"PAYLOAD"}
    /// call PayloadData.FromJson(Payload) to get strongly typed object
    /// </summary>
    public string Store;
    public string TransactionID;
    public string Payload;
    public static GooglePurchase FromJson(String json)
    {
        GooglePurchase p = JsonUtility.FromJson<GooglePurchase>(json);
        // Payload is itself a JSON string, so it is parsed again.
        p.PayloadData = PayloadData.FromJson(p.Payload);
        return p;
    } 
}
