// Stand-in for glTFast's GLTFast.ImportSettings (glTF import library): options of a load.
namespace GLTFast
{
    public class ImportSettings
    {
    }
}
