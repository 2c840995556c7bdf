/*
 * Copies three measurements of a drawing into read-only properties. After the drawing is
 * network-spawned, it subscribes to the drawing's length, total altitude change and start-to-end
 * altitude change, and stores every value pushed. Until the first value arrives each property
 * reads 0.
 */
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Sirenix.OdinInspector;

namespace _Absorber.App.Tools.Visuals
{
    public class DrawingDataDisplay : SerializedMonoBehaviour
    {
        public DrawnObject drawing;

        public float TotalLength
        {
            get;
            private set;
        }
        public float TotalAltDelta
        {
            get;
            private set;
        }

        public float StartEndAltDelta
        {
            get;
            private set;
        }

        public void Start()
        {
            Setup().Forget();
        }

        private async UniTaskVoid Setup()
        {
            // The wait is cancelled if this component is destroyed before the drawing spawns, so
            // no subscriptions are made then.
            await UniTask.WaitUntil(() => drawing.IsSpawned, cancellationToken: this.destroyCancellationToken);

            drawing.LineLengthProperty.Subscribe(x =>
            {
                TotalLength = x;
            });

            drawing.TotalAltDeltaProperty.Subscribe(x =>
            {
                TotalAltDelta = x;
            });

            drawing.StartEndAltDeltaProperty.Subscribe(x =>
            {
                StartEndAltDelta = x;
            });
        }
    }

}
