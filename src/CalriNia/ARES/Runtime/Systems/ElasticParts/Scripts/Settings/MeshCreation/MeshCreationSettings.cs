/*
 * Empty common base that MeshCreatorBase uses to constrain its settings type.
 */
namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Settings.MeshCreation
{
    public abstract class MeshCreationSettings
    {
    }
}
