using UnityEngine;

namespace ZalviZo{
	public class Singleton<T> : MonoBehaviour where T : Object {


		/// <summary>
		/// Static per closed generic type, so each T has its own instance.
		/// </summary>
		static T s_instance;
		
		//hack to test singleton availabilty earlier in frame lifecycle
		//note! this doesn't actually help, if we're loading a scene
		void Awake() 
		{
			s_instance = Instance;
		}
		void Start() 
		{
			s_instance = Instance;
		}

		/// <summary>
		/// Returns the instance of the Singleton.
		/// </summary>
		public static T Instance
		{
			get {
				// UnityEngine.Object equality treats a destroyed instance as null, so a new search
				// runs; with no object of type T this returns null.
				if(s_instance == null)
				{
					s_instance = (T)FindObjectOfType(typeof(T));
					
					return s_instance;
				}
				else {
					return s_instance;
				}
			}
		}
	}
}
