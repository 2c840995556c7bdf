// Stand-in for glTFast's GLTFast.InstantiationSettings (glTF import library): settings of the created GameObjects.
namespace GLTFast
{
    public class InstantiationSettings
    {
        /// <summary>Layer given to every created GameObject.</summary>
        public int Layer { get; set; }
    }
}
