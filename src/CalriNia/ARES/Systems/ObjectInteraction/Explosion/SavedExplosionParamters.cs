/*
 * Pairs an import id string with its own copy of explosion parameters, so later changes to the
 * source object leave the saved values untouched.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion {
    [System.Serializable]
    public class SavedExplosionParamters {
        [SerializeField]
        private string _importId;
        [SerializeField]
        private ExplosionParamters _currentParamters = new ExplosionParamters();

        public string ImportId => _importId;
        public ExplosionParamters CurrentParamters => _currentParamters;

        public SavedExplosionParamters(string sentId, ExplosionParamters sentParamters) {
            _importId = sentId;
            // The field was just created, so nothing is subscribed yet and the event raised by
            // this copy reaches no handler.
            _currentParamters.CopyValuesFrom(sentParamters, true);
        }

        public void CopyParamters(ExplosionParamters sentParamters) {
            _currentParamters.CopyValuesFrom(sentParamters, true);
        }
    }
}
