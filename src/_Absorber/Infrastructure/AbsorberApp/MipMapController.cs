/*
 * Keeps the listed textures at their full-resolution mipmap while any enabled component needs
 * them. A static usage count per texture, shared by all instances, goes up in OnEnable and down in
 * OnDisable. The texture's requested mip level is lowered only when its last user disables.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using Microsoft.Extensions.Logging;
using _Absorber.Core.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.AbsorberApp
{
    [AbsLog]
    public class MipMapController : SerializedMonoBehaviour
    {
        [SerializeField, OdinSerialize] public HashSet<Texture2D> TargetTextures = new();
        
        private static readonly Dictionary<Texture2D, int> TextureUsage = new();
        
        public void OnEnable()
        {
            foreach (var texture in TargetTextures)
            {
                // The first user adds a count of 1; later users increment the existing count.
                if(!TextureUsage.TryAdd(texture,1))
                    TextureUsage[texture]++;
                    
                // Level 0 is the full-resolution mip, and it is requested on every enable, even
                // when another user has already requested it.
                texture.requestedMipmapLevel = 0;
            }
        }
        
        public void OnDisable()
        {
            foreach (var texture in TargetTextures)
            {
                if (TextureUsage.ContainsKey(texture))
                {
                    TextureUsage[texture]--;
                    // When the count reaches zero, the texture drops to mip level 7 and leaves the
                    // table, so the next enable starts counting again from 1.
                    if (TextureUsage[texture] <= 0)
                    {
                        texture.requestedMipmapLevel = 7;
                        TextureUsage.Remove(texture);
                    }
                }
                else
                {
                    // A texture missing from the table, such as one added to TargetTextures after
                    // OnEnable ran, still drops to level 7.
                    Logger.Warning(this, $"Could not find texture {texture.name} in lookup table! Forcing it to min quality!");
                    texture.requestedMipmapLevel = 7;
                }
            }
        }
        
        private static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MipMapController>());
        private static ILogger Logger => _loggerLazy.Value;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // SubsystemRegistration runs at the start of each play session, so a logger created in
            // an earlier session isn't reused.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<MipMapController>());
        }
    }
}
