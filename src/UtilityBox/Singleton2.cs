/*
 * Gives MonoBehaviour type T a settable static Instance that is found in the scene on first use;
 * if none is found, it logs a message and returns null.
 */
using UnityEngine;

namespace UtilityBox{
      //Singleton For MonoBehaviour
	public class Singleton2<T>: MonoBehaviour where T: MonoBehaviour {
		protected static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
					if (instance == null)
					{
						Debug.Log("An instance of " + typeof(T) + " not available in scene, creating new one.");
					}
				}
				return instance;
			}
			set
			{
				instance = value;
			}
		}
	}
}
