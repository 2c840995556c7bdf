// Stand-in for Zenject's Zenject.SignalDeclaration: one signal type declared in a container.
using System;

namespace Zenject
{
    public class SignalDeclaration
    {
        public SignalDeclaration(Type signalType, object identifier = null)
        {
            SignalType = signalType;
            Identifier = identifier;
        }

        public Type SignalType { get; }
        public object Identifier { get; }
        public bool RequireSubscriber { get; set; }
    }
}
