/*
 * Keeps the registered sub-services and gives each an index equal to its position in the list. The
 * two dictionaries let a sub-service be found from its index or its instance. Nothing is ever
 * removed, so indices stay dense and stable.
 */
using CalriNia.Services.MultiUser.SubServices;
using System;
using System.Collections.Generic;

namespace CalriNia.Services.MultiUser
{
    public class SubServiceManager
    {
        public List<BaseSubService> ActiveSubServices => _activeSubServices;
        private readonly List<BaseSubService> _activeSubServices = new List<BaseSubService>(10);
        private readonly Dictionary<BaseSubService, int> _subServiceToId = new Dictionary<BaseSubService, int>();
        private readonly Dictionary<int, BaseSubService> _idToSubService = new Dictionary<int, BaseSubService>();

        public SubServiceManager()
        {

        }

        /// <summary>
        /// The first sub-service added gets index 0 and the third gets 2. Each instance can be
        /// added only once, because Dictionary.Add throws on a repeated key.
        /// </summary>
        public void AddSubService(BaseSubService subService)
        {
            int count = _activeSubServices.Count;

            subService.Index = count;
            _activeSubServices.Add(subService);

            _subServiceToId.Add(subService, subService.Index);

            _idToSubService.Add(subService.Index, subService);
        }

        /// <summary>
        /// Fails for any index at or above the number of sub-services added.
        /// </summary>
        public bool TryGetSubService(int index, out BaseSubService multiUserSubService)
        {
            return _idToSubService.TryGetValue(index, out multiUserSubService);
        }

        public bool HasSubService(BaseSubService subService)
        {
            return _subServiceToId.ContainsKey(subService);
        }
    }
}
