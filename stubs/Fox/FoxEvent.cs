// A stand-in for the F.O.X ad-tracking SDK (native plugin): one event to track.
namespace Galtavex
{
    /// <summary>
    /// Holds one event's fields; makePurchase sets the name, ID, price and currency, and leaves the
    /// other fields at their defaults.
    /// </summary>
    public class FoxEvent
    {
        public string eventName;
        public int ltvId;          // 成果地点ID
        public string buid;
        public string orderId;
        public string itemName;
        public string sku;
        public int quantity;
        public double price;
        public string currency;

        public FoxEvent(string eventName, int ltvId)
        {
            this.eventName = eventName;
            this.ltvId = ltvId;
        }

        // 課金イベント
        public static FoxEvent makePurchase(string eventName, int ltvId, double price, string currency)
        {
            FoxEvent e = new FoxEvent(eventName, ltvId);
            e.price = price;
            e.currency = currency;
            return e;
        }
    }
}
