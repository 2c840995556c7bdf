/*
 * Adds an editor Create menu entry for general cloud service configuration assets; the class adds
 * nothing to its inherited base configuration.
 */
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;

namespace CalriNia.Services.GeneralCloudService
{
    [CreateAssetMenu(menuName = "CalriNia/Services/General Cloud Service/General Cloud Service Configuration", fileName = "CalriNiaGeneralCloudServiceConfiguration",
        order = 18)]
    public class CalriNiaGeneralCloudServiceConfiguration : BaseCalriNiaGeneralCloudServiceConfiguration
    {
    }
}
