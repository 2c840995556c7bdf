/*
 * Ties a batch of objects to the ids allocated for them, keyed by ImportId, with a callback run
 * once ids arrive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    public class SharedNetworkIdInfo
    {
        public int ImportId;
        public IReadOnlyList<GameObject> SharedObjects;
        public IReadOnlyList<uint> NetworkIds;
        public Action<SharedNetworkIdInfo> ReceivedIdCallback;
    }
}
