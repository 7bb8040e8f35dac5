/*
 * Plays a set of particle systems on Trigger, each starting after its own delay. OnEnable turns
 * emission off and fixes the run length at the longest delay plus half a second. The coroutine
 * advances a counter by frame time and fires each entry once the counter passes its delay. Burst
 * entries emit a set count once and are marked Spent. Entries using default emission have emission
 * switched on and are played. Spent flags are cleared when the run ends so the next trigger can
 * fire again.
 */
using System.Collections;
using UnityEngine;

namespace ZalviZo
{
	public class EffectTrigger : MonoBehaviour
	{
		[System.Serializable]
		public class ParticleEmissionSetting
		{
			public ParticleSystem m_particleSystem;
			public bool m_useDefaultEmission;
			public int m_emissionAmount; 
			public float m_delay;
			private bool spent;

			public bool Spent 
			{
				get{ return spent; }
				set{ spent = value ; }
			}
			public ParticleEmissionSetting(){}
		}

		[SerializeField] private ParticleEmissionSetting[] m_particleSystems;

		private float m_counter;
		private float m_effectEmissionTime;

		private void OnEnable()
		{
			DisableParticleEmission();
			SetEffectEmmissionTime();
		}

		public void Trigger()
		{
			// Stopping any run still in progress makes a repeated trigger restart from zero
			// instead of running two counters at once.
			StopAllCoroutines();
			SetSpentFalse();
			StartCoroutine(TriggerEffect());
		}

		void EmitParticles(ParticleEmissionSetting partEmissionSetting)
		{
			partEmissionSetting.m_particleSystem.Emit(partEmissionSetting.m_emissionAmount);
		}

		void DisableParticleEmission()
		{
			foreach(ParticleEmissionSetting  p in m_particleSystems)
			{
				p.m_particleSystem.enableEmission = false;
			}
		}
				
		void SetSpentFalse()
		{
			foreach(ParticleEmissionSetting p in m_particleSystems)
			{
				p.Spent = false;
			}			
		}

		void SetEffectEmmissionTime()
		{
			m_effectEmissionTime = 0;
			foreach(ParticleEmissionSetting p in m_particleSystems)
			{
				// Worked example: delays of 0.2 and 1.0 give a run of 1.5 seconds. The run length
				// is computed only in OnEnable.
				if(p.m_delay + 0.5f> m_effectEmissionTime)
				{
					m_effectEmissionTime = p.m_delay + 0.5f;
				}
			}			
		}

		IEnumerator TriggerEffect()
		{	
			m_counter = 0;

			while(m_counter <= m_effectEmissionTime)
			{
				m_counter += Time.deltaTime;

				foreach(ParticleEmissionSetting p in m_particleSystems)
				{
					// Only burst entries are marked Spent, so default-emission entries are enabled
					// and played again on every later frame until the run ends.
					if(m_counter >= p.m_delay && !p.Spent)
					{
						if(p.m_useDefaultEmission)
						{ 
							p.m_particleSystem.enableEmission = true;
							p.m_particleSystem.Play(true);
						}
						else
						{
							EmitParticles(p);
							p.Spent = true;
						}	
					}
				}
				yield return null;
			}
			SetSpentFalse();
			yield return null;
		}
	}
}
