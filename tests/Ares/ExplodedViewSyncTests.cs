using System;
using CalriNia.ARES.Systems.ObjectInteraction.Explosion;
using CalriNia.VeldeLin.Definitions.Serialization;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// Exploded-view parameters as the explosion mediator sends them to the other users: written in their wire order by the
    /// multi-user binary provider and read back on the receiving side, where the change is reported as not to be sent again.
    /// </summary>
    public class ExplodedViewSyncTests
    {
        [Fact]
        public void FactorAxesAndDirectionsArriveAndAreNotSentOnAgain()
        {
            var sent = new ExplosionParamters();
            sent.SetMultiplierSlider(0.75f, true);
            sent.SetFactor(0.4f, true);
            sent.SetY(false, true);
            sent.SetXDirection(ExplosionDirection.OnlyPositive, true);
            sent.SetZDirection(ExplosionDirection.OnlyNegative, true);
            var provider = new BinarySerializationProvider();
            var bytes = new ArraySegment<byte>(sent.ToBytes(provider));

            var received = new ExplosionParamters();
            bool? forwarded = null;
            received.OnParamtersChanged += (_, synchronize) => forwarded = synchronize;
            received.FromBytes(provider, ref bytes);

            Assert.Equal(0, bytes.Count);
            Assert.Equal(0.75f, received.MultiplierSlider);
            Assert.Equal(0.4f, received.Factor);
            Assert.True(received.X);
            Assert.False(received.Y);
            Assert.True(received.Z);
            Assert.Equal(ExplosionDirection.OnlyPositive, received.XDirection);
            Assert.Equal(ExplosionDirection.Both, received.YDirection);
            Assert.Equal(ExplosionDirection.OnlyNegative, received.ZDirection);
            Assert.Equal(sent, received);
            Assert.False(forwarded);
        }
    }
}
