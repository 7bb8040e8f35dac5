/*
 * Holds a realtime purchase update built from a dictionary; opt-in serialization writes only the
 * three marked fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalviZo
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RealtimeUpdateData
    {
        [JsonProperty] public RealtimeUpdateStatus Status;
        [JsonProperty] public string ProductID;
        [JsonProperty] public long TransactionID;

        public RealtimeUpdateData(Dictionary<string, object> data)
        {
            // Unboxed as long first, since unboxing a boxed long straight to int would throw.
            Status = (RealtimeUpdateStatus)(int)(long)data["Status"];
            ProductID = (string)data["ProductID"];
            TransactionID = (long)data["PaymentID"];
        }
    }
}
