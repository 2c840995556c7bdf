// Stand-in for Odin Validator's Sirenix.OdinInspector.ISelfValidator: an object that reports its own setup problems.
namespace Sirenix.OdinInspector
{
    public interface ISelfValidator
    {
        void Validate(SelfValidationResult result);
    }
}
