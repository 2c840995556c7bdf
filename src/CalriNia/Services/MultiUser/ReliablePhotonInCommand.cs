/*
 * Photon variant of the reliable incoming command; its Decode runs the same Deserialize routing as
 * the base class.
 */
namespace CalriNia.Services.MultiUser
{
    public class ReliablePhotonInCommand : ReliableInCommand
    {
        public ReliablePhotonInCommand(MultiUserService service) : base(service)
        {
        }

        public override void Decode()
        {
            Deserialize();
        }
    }
}
