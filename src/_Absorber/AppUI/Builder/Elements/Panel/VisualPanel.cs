using _Absorber.AppUI.Utility.Element;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Panel
{
    /// <summary>
    ///     A generic VisualElement for styling, initializing, and managing a set of child elements with three distinct containers.
    ///     Overrides contentContainer so that the inherited Add() places children in the body.
    /// </summary>
    /// <typeparam name="THeader">
    ///     Any valid class where the constructor is usable in any contexts, that extends the VisualElement class.
    /// </typeparam>
    /// <typeparam name="TFooter">
    ///     Any valid class where the constructor is usable in any contexts, that extends the VisualElement class.
    /// </typeparam>
    public class VisualPanel<THeader, TFooter> :
        VisualElement
        where THeader : VisualElement, new()
        where TFooter : VisualElement, new()
    {
        public THeader Header { get; }
        public VisualElement Body { get; }
        public TFooter Footer { get; }
        public override VisualElement contentContainer { get; }

        public VisualPanel()
        {
            // contentContainer must point to this during construction. Otherwise AddChildren would
            // try to add Header, Body and Footer into a Body that does not exist yet.
            contentContainer = this;
            Header = new THeader();
            Body = new VisualElement();
            Footer = new TFooter();
            
            Header.SetName("panel-header");
            Body.SetName("panel-body");
            Footer.SetName("panel-footer");

            // The order of children, header then body then footer, sets the order in which they
            // are laid out.
            this.AddChildren(Header, Body, Footer);
            // After this, inherited Add() calls place children inside Body. This lets subclasses
            // and UXML fill the body without touching Header or Footer.
            contentContainer = Body;
        }
    }
}
