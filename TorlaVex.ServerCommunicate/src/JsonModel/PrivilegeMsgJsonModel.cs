/*
 * Server envelope for a price-item list: success flag, status code, the item list and a time
 * value.
 */
using System.Collections.Generic;

namespace TorlaVex.ServerCommunicate.JsonModel
{
    internal class PrivilegeMsgJsonModel
    {
        public bool succ { get; set; }
        public int statusCode { get; set; }
        public List<PrivilegeBaseJsonModel> data { get; set; }
        public long time { get; set; }
    }
}
