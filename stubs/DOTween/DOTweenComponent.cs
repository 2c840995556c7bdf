// Stand-in for DOTween's DG.Tweening.Core.DOTweenComponent (tweening library): the scene object whose Update advances the tweens.
using UnityEngine;

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update() => DOTweenManager.Update(Time.deltaTime);
    }
}
