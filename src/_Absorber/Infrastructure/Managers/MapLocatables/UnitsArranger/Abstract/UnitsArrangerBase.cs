using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.UnitsArranger.Abstract
{
	/// <summary>
	/// Implementation of this abstract class should be scriptable objects encapsulating the logic responsible for arranging
	/// the model units (in case of a model composed of multiple units) located at the Map Locatable root GameObject.
	/// TryArrangeUnits should be called from the relevant expand methods implemented in the factory implementing class
	/// </summary>
	public abstract class UnitsArrangerBase : ScriptableObject
	{
		/// <summary>
		/// The method responsible to arrange the units composing the model of the MapLocatable. 
		/// for example, I need to add link cables to consumer. In such a case I will have an implementation of this class containing the logic
		/// to add the cables and place them at the right position. It will be the child of the renderer gameobject.
		/// Can also be a simple implementation just to arrange the units of a device (like a pump) to form the desired model.
		/// </summary>
		public abstract bool TryArrangeUnits(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable locatable);
	}
}
