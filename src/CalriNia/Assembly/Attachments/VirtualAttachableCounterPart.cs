/*
 * Counterpart whose UnHighlight ignores the caller's hideObject flag and always passes false to
 * the base.
 */
namespace CalriNia.Assembly.Attachments
{
    public class VirtualAttachableCounterPart : AttachableCounterPartBase
    {
        //Override to prevent deactivation
        internal override void UnHighlight(bool hideObject)
        {
            base.UnHighlight(false);
        }
    }
}
