/*
 * Declares parameterless Play and Stop calls for controlling an animation.
 */
using Cysharp.Threading.Tasks;

namespace _Absorber.Infrastructure.Animations
{
    public interface IAnimationController
    {
        void Play();
        void Stop();
    }
}
