/*
 * Immutable inputs for PipeMeshCreator: ring diameter, which also sets the spacing between rings,
 * ring count and vertices per ring. The constructor does not check them.
 */
namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Settings.MeshCreation
{
    public class StraightPipeMeshSettings : MeshCreationSettings
    {
        public float Diameter { get; }
        public int CountOfParts { get; }
        public int WireVerticesPerSegment { get; }

        public StraightPipeMeshSettings(float diameter, int countOfParts, int wireVerticesPerSegment)
        {
            Diameter = diameter;
            CountOfParts = countOfParts;
            WireVerticesPerSegment = wireVerticesPerSegment;
        }
    }
}
