/*
 * Provides a content-item behaviour that satisfies IContentItemBehavior while doing nothing. It
 * keeps only a toggle flag, reports empty text and exposes its own GameObject and component. It
 * ignores every text, image, interaction and initialization call.
 */
using System;
using Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using UnityEngine;
using ZLogger;

namespace _Absorber.App.Interactable
{
    [AbsLog]
    public class EmptyContentItem : MonoBehaviour, _Absorber.Infrastructure.Visual.Abstractions.IContentItemBehavior
    {
        public bool IsToggled {
            get; set;
        }
        /// <summary>
        /// Always empty, because SetText discards its argument.
        /// </summary>
        public string Text => string.Empty;

        public GameObject GameObject => gameObject;
        public Behaviour Behaviour => this;
        
        public void SetText(string text)
        {
        }

        public void SetImage(Sprite texture)
        {
        }

        /// <summary>
        /// Forwards to the one-argument overload, which ignores the sprite, so the image id has no
        /// effect.
        /// </summary>
        public void SetImage(int imageId, Sprite texture)
        {
            SetImage(texture);
        }
        
        public void Enable()
        {
            // do nothing
        }
        
        public void Disable()
        {
        }

        public void RegisterInteraction(Action<bool> callback)
        {
            
        }
        
        public void RegisterRightClickInteraction(Action callback)
        {
        }

        public void InitializeBehavior(IContentItemCreationArguments creationArguments)
        {
        }
        
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new (() => ZLog.GetLogger<EmptyContentItem>());
        private static Microsoft.Extensions.Logging.ILogger              Logger => _loggerLazy.Value;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Static fields can outlive a play session when domain reload is off. At subsystem
            // registration, a logger that was already created is swapped for a fresh lazy one; an
            // unused lazy is left alone.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new (() => ZLog.GetLogger<EmptyContentItem>());
            }
        }
    }
}
