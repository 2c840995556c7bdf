using System;
using System.Collections.Generic;
using _Absorber.Core.Network.Primatives;

namespace _Absorber.Infrastructure.Managers.SaveAndLoad {
    /// <summary>
    /// Everything a save file (.absv, JSON) holds: the map, the active services, the placed
    /// locatables, drawings, render layers, rulers and locatable groups.
    /// </summary>
    [Serializable]
    internal struct FullSaveState {
        public NetworkSceneSaveState baseData;
        public ServiceSaveState serviceState;
        public List<MapLocatableSaveState> mapLocatables;
        public List<DrawingSaveState> drawingLocatables;
        public List<JsonRenderLayer> renderLayers;
        public List<RulerSaveState> rulerSaves;
        public List<MapLocatableGroupSaveState> locatableGroups;
    }
}
