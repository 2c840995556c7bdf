/*
 * Adds no members; the attribute lets the base import service configuration be created as an asset
 * from the Unity editor's Create menu.
 */
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;

namespace CalriNia.Services.GeneralImportService
{
    [CreateAssetMenu(
        menuName = "CalriNia/Services/General Import Service/General Import Service Configuration",
        fileName = nameof(CalriNiaGeneralImportServiceConfiguration), order = 12)]
    public class CalriNiaGeneralImportServiceConfiguration : BaseCalriNiaGeneralImportServiceConfiguration
    {
    }
}
