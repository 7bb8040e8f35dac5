using UnityEngine;

namespace ZalviZo
{
	public class UIScreen : MonoBehaviour {
		[SerializeField] bool m_debug = false;
		bool m_wasLocked;
		[SerializeField] int m_framerateToUse = 30; // This is the framerate that will be used in this screen

		// input
		public void LockInput( bool locked )
		{
			if( locked != m_wasLocked )
			{
				// While inactive nothing happens and the state is not recorded, so a later call
				// tries again.
				if( this.gameObject.activeInHierarchy == true ) // only do it if active in Hierarchy
				{
					Collider[] cols = GetComponentsInChildren<Collider>( true );
					
					for( int i=0; i<cols.Length; i++ )
					{
						if( locked == true )
						{
							InputLayerInterface.Instance.DisableCollider( cols[i], m_debug );
						}
						else
						{
							InputLayerInterface.Instance.EnableCollider( cols[i], m_debug );
						}
					}
				
					m_wasLocked = locked;
				}
			}
		}
		
		void OnEnable()
		{
			// Each screen applies its own frame rate as it becomes enabled (30 unless set).
			SetFrameRate.Instance.SetTargetFrameRate( m_framerateToUse );
		}
	}
}
