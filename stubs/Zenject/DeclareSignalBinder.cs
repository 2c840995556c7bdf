// Stand-in for Zenject's declare-signal binder: options of a declared signal.
namespace Zenject
{
    public class DeclareSignalBinder
    {
        readonly SignalDeclaration declaration;

        public DeclareSignalBinder(SignalDeclaration declaration)
        {
            this.declaration = declaration;
        }

        public DeclareSignalBinder RequireSubscriber()
        {
            declaration.RequireSubscriber = true;
            return this;
        }

        public DeclareSignalBinder OptionalSubscriber()
        {
            declaration.RequireSubscriber = false;
            return this;
        }

        public DeclareSignalBinder OptionalSubscriberWithWarning() => OptionalSubscriber();

        public DeclareSignalBinder RunSync() => this;

        /// <summary>
        /// Does nothing here; Zenject's also declares the signal in every subcontainer.
        /// </summary>
        public DeclareSignalBinder CopyIntoAllSubContainers() => this;
    }
}
