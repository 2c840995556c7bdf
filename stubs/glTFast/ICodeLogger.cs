// Stand-in for glTFast's GLTFast.Logging.ICodeLogger (glTF import library): receives import messages.
namespace GLTFast.Logging
{
    public interface ICodeLogger
    {
        void Error(string message);
        void Warning(string message);
        void Info(string message);
    }
}
