// Stand-in for the Oculus platform store (Oculus.Platform, Oculus.Platform.Models): requests answer
// through OnComplete on a later frame, delivered by the object Core.Initialize adds. The licence
// (entitlement) check always refuses and checkout answers unpaid; only a test, by setting
// IAP.CheckoutPaid, makes a checkout succeed.
using System;
using System.Collections.Generic;
using UnityEngine;
using Oculus.Platform.Models;

namespace Oculus.Platform
{
    public static class Core
    {
        private static GameObject sRunner;

        /// <summary>Adds the object whose Update delivers the answers, once.</summary>
        public static void Initialize()
        {
            if (sRunner != null) return;
            sRunner = new GameObject("Oculus.Platform.CallbackRunner");
            sRunner.AddComponent<CallbackRunner>();
        }
    }

    internal class CallbackRunner : MonoBehaviour
    {
        void Update()
        {
            Request.deliver();
        }
    }

    public static class Entitlements
    {
        /// <summary>The licence check: always refused.</summary>
        public static Request IsUserEntitledToApplication()
        {
            return new Request(new Message(null, new Error(1, 403, "the licence check refuses every user")));
        }
    }

    public static class IAP
    {
        /// <summary>The products the store sells; filled by the host.</summary>
        public static readonly List<Product> Products = new List<Product>();

        /// <summary>What the viewer has bought: the checkouts that succeeded.</summary>
        public static readonly List<Purchase> Purchases = new List<Purchase>();

        /// <summary>Only a test sets this: checkouts are then paid.</summary>
        public static bool CheckoutPaid;

        public static Request GetProductsBySKU(string[] skus)
        {
            var list = new ProductList();
            foreach (var product in Products)
                if (Array.IndexOf(skus, product.Sku) >= 0) list.Add(product);
            return new Request(new Message(list, null));
        }

        public static Request GetViewerPurchases()
        {
            return new Request(new Message(new PurchaseList(Purchases), null));
        }

        public static Request<Purchase> LaunchCheckoutFlow(string sku)
        {
            if (!CheckoutPaid)
                return new Request<Purchase>(new Message<Purchase>(null, new Error(1, 402, "the purchase of " + sku + " was not paid")));
            var purchase = new Purchase(sku);
            Purchases.Add(purchase);
            return new Request<Purchase>(new Message<Purchase>(purchase, null));
        }
    }

    /// <summary>A pending request: its answer goes to the OnComplete callback on a later frame.</summary>
    public class Request
    {
        private static List<Request> sPending = new List<Request>();

        private readonly Message mMessage;
        private protected Action<Message> mCallback;
        private readonly int mFrame;

        internal Request(Message message)
        {
            mMessage = message;
            mFrame = Time.frameCount;
            sPending.Add(this);
        }

        public Request OnComplete(Message.Callback callback)
        {
            mCallback = callback.Invoke;
            return this;
        }

        /// <summary>Answers the requests made before this frame; later ones wait.</summary>
        internal static void deliver()
        {
            var due = sPending.FindAll(r => r.mFrame < Time.frameCount);
            sPending.RemoveAll(r => r.mFrame < Time.frameCount);
            foreach (var request in due)
                request.mCallback?.Invoke(request.mMessage);
        }
    }

    public class Request<T> : Request
    {
        internal Request(Message<T> message) : base(message) { }

        public Request<T> OnComplete(Message<T>.Callback callback)
        {
            mCallback = m => callback((Message<T>)m);
            return this;
        }
    }

    public class Message
    {
        public delegate void Callback(Message message);

        private readonly object mData;
        private readonly Error mError;

        internal Message(object data, Error error)
        {
            mData = data;
            mError = error;
        }

        public bool IsError { get { return mError != null; } }

        public Error GetError() { return mError; }

        public ProductList GetProductList() { return mData as ProductList; }

        public PurchaseList GetPurchaseList() { return mData as PurchaseList; }

        public Purchase GetPurchase() { return mData as Purchase; }
    }

    public class Message<T> : Message
    {
        public new delegate void Callback(Message<T> message);

        internal Message(T data, Error error) : base(data, error) { }
    }
}

namespace Oculus.Platform.Models
{
    public class Error
    {
        public readonly int Code;
        public readonly int HttpCode;
        public readonly string Message;

        public Error(int code, int httpCode, string message)
        {
            Code = code;
            HttpCode = httpCode;
            Message = message;
        }

        public override string ToString() { return Message; }
    }

    public class Product
    {
        public readonly string Sku;
        public readonly string Name;
        public readonly string FormattedPrice;

        public Product(string sku, string name, string formattedPrice)
        {
            Sku = sku;
            Name = name;
            FormattedPrice = formattedPrice;
        }
    }

    public class Purchase
    {
        public readonly string Sku;

        public Purchase(string sku) { Sku = sku; }
    }

    public class ProductList : List<Product>
    {
    }

    public class PurchaseList : List<Purchase>
    {
        public PurchaseList(IEnumerable<Purchase> purchases) : base(purchases) { }
    }
}
