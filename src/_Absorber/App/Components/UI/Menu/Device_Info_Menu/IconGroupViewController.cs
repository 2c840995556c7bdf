/*
 * Drives one icon-and-label group in a device info menu: the label text, the icon texture and the
 * icon color, each optional. Awake sets the haveText and haveIcon flags from whether the label and
 * renderer are assigned, and the setters return early when their part is missing. Textures go
 * through a MaterialPropertyBlock that is read from the renderer and written back to it. The color
 * goes through the renderer's material. A logger is created on first use and recreated at
 * subsystem registration.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.Utility;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Device_Info_Menu
{
    [AbsLog]
    public class IconGroupViewController : MonoBehaviour
    {
        [SerializeField]
        private bool haveIcon;
        [SerializeField]
        private bool haveText;

        [SerializeField]
        public TypeBinding TypeBinding;
        [SerializeField]
        private Texture iconQuadTexture;
        [SerializeField]
        private Color iconQuadTextureColor;
        [SerializeField]
        private MeshRenderer iconQuadRenderer;

        [SerializeField]
        private TextMeshPro mainLabelText;


        public Texture IconQuadTexture
        {
            get => iconQuadTexture; set
            {
                iconQuadTexture = value;
            }
        }

        public MeshRenderer IconQuadRenderer { get => iconQuadRenderer; set => iconQuadRenderer = value; }

        private string iconQuadTextureNameID = "_MainTex";
        MaterialPropertyBlock iconTexturePropertyBlock;

        private void Awake()
        {
            // These overwrite any inspector values, so the flags follow the references as they are
            // at Awake.
            haveText = mainLabelText != null;
            haveIcon = iconQuadRenderer != null;
        }

        public string MainLabelText
        {
            get => mainLabelText != null ? mainLabelText.text : null;
            set
            {
                if (!haveText)
                    return;
                mainLabelText.text = value;

            }
        }

        public Texture MainIcon
        {
            // Unity's object truth test makes a destroyed texture come back as a real null.
            get => iconQuadTexture ? iconQuadTexture : null;
            set
            {
                // On first use the block is created and seeded from the renderer, so overrides it
                // already carries are kept.
                if (iconTexturePropertyBlock == null && iconQuadRenderer != null)
                {
                    iconTexturePropertyBlock = new MaterialPropertyBlock();
                    iconQuadRenderer.GetPropertyBlock(iconTexturePropertyBlock);
                    iconQuadTexture = iconTexturePropertyBlock.GetTexture(iconQuadTextureNameID);
                }

                if (!haveIcon || iconQuadRenderer == null) return;
                iconQuadTexture = value;
                // Read, change, write back: only the main texture entry of the block changes.
                iconQuadRenderer?.GetPropertyBlock(iconTexturePropertyBlock);
                iconTexturePropertyBlock?.SetTexture(iconQuadTextureNameID, value);
                iconQuadRenderer?.SetPropertyBlock(iconTexturePropertyBlock);
            }
        }

        public Color MainIconColor
        {
            // Reading material gives this renderer its own material instance in Unity.
            get => iconQuadRenderer.material.color;
            set
            {
                if (!haveIcon) return;
                iconQuadTextureColor = value;
                // Alpha is forced to 1, e.g. (1, 0, 0, 0.2) is applied as (1, 0, 0, 1).
                iconQuadTextureColor.a = 1;
                iconQuadRenderer.material.color = iconQuadTextureColor;
            }
        }

        /// <summary>
        /// Unlike MainIcon, this checks the renderer itself rather than haveIcon. It ignores a null
        /// texture and logs a warning when no renderer is assigned.
        /// </summary>
        public void SetQuadIcon(Texture newIconTexture)
        {
            if (newIconTexture == null)
                return;
            if (!iconQuadRenderer)
            {
                Logger.Warning(this, "No icon quad renderer in " + name + "- not setting custom icon texture.");
                return;
            }

            iconQuadTexture = newIconTexture;
            if (iconTexturePropertyBlock == null)
            {
                iconTexturePropertyBlock = new MaterialPropertyBlock();
                iconQuadRenderer.GetPropertyBlock(iconTexturePropertyBlock);
                iconQuadTexture = iconTexturePropertyBlock.GetTexture(iconQuadTextureNameID);
            }

            iconQuadRenderer.GetPropertyBlock(iconTexturePropertyBlock);
            iconTexturePropertyBlock.SetTexture(iconQuadTextureNameID, newIconTexture);
            iconQuadRenderer.SetPropertyBlock(iconTexturePropertyBlock);
        }

        static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<IconGroupViewController>);
        static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Statics can outlive a play session when the domain is not reloaded, so an
            // already-created logger is replaced with a fresh lazy one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<IconGroupViewController>);
            }
        }
    }
}
