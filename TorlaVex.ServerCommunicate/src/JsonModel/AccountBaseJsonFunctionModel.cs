/*
 * Holds one account feature as settable properties for JSON mapping: its id, purchase type and use
 * count, plus start and expiry times that may be null.
 */
using System;

namespace TorlaVex.ServerCommunicate.JsonModel
{
    public class AccountBaseJsonFunctionModel
    {
        public AccountBaseJsonFunctionModel()
        {
            return;
        }

        public string purchaseType { get; set; }

        public DateTime? timeExpired { get; set; }

        public int useNumber { get; set; }

        public string functionId { get; set; }

        public DateTime? timeStart { get; set; }
    }
}
