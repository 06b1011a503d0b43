/*
 * Stand-in for the 360 pay SDK's Sdk360PayHelper (the real SDK is not served on NuGet), with the
 * members the TorlaVex purchase screens call. An order gets a QR text made from the request; no
 * payment is ever reported, so PayStatusChanged is never raised.
 */
using SDK360Pay.Models;
using System;

namespace SDK360Pay
{
    public delegate void Sdk360PayStatusChangedHandler(Sdk360PayStatusChangedEventArgs e);

    public static class Sdk360PayHelper
    {
        private static Sdk360Env env;

        /// <summary>Raised by the real SDK when an order's pay status changes; never raised here.</summary>
        public static event Sdk360PayStatusChangedHandler PayStatusChanged;

        public static void Init(Sdk360Env sdk360Env)
        {
            env = sdk360Env;
        }

        /// <summary>Makes the order's QR text from the request; the order stays unpaid.</summary>
        public static Sdk360OrderResponse CreateQrcodeOrder(Sdk360OrderRequest request)
        {
            if (env == null)
            {
                throw new InvalidOperationException("Sdk360PayHelper.Init must be called first");
            }
            return new Sdk360OrderResponse
            {
                Amount = request.Amount,
                QrCode = "sdk360pay://order?appId=" + Uri.EscapeDataString(env.AppId ?? "") + "&orderId=" + Uri.EscapeDataString(request.OrderId ?? "")
                    + "&amount=" + request.Amount + "&userId=" + Uri.EscapeDataString(request.UserId ?? "") + "&productId=" + Uri.EscapeDataString(request.ProductId ?? "")
            };
        }
    }
}
