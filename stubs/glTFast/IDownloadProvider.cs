// Stand-in for glTFast's GLTFast.Loading.IDownloadProvider (glTF import library): how files referenced by a glTF are fetched; the stand-in reads local files only.
namespace GLTFast.Loading
{
    public interface IDownloadProvider
    {
    }
}
