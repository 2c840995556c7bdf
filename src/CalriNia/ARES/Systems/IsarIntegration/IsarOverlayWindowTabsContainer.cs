/*
 * Serializable inspector entry that pairs a tab mediator with a Use flag, both exposed read-only.
 */
using System;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    [Serializable]
    public class IsarOverlayWindowTabsContainer
    {
        [SerializeField] private IsarOverlayTabMediator _tabMediator = default;
        /// <summary>
        /// New entries in the inspector start enabled.
        /// </summary>
        [SerializeField] private bool _use = true;
        
        public IsarOverlayTabMediator TabMediator => _tabMediator;
        public bool Use => _use;

    }
}
