/*
 * Per-payment state serialized as JSON into the payment's custom data.
 */
namespace Plugin.App.Models
{
    public class NewPayPaymentDataContext
    {
        public bool IsPaid { get; set; }

        public bool IsOffline { get; set; }

        public string SaleToken { get; set; }
    }
}
