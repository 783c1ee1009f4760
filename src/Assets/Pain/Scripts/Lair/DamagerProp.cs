/*
 * Hurts any hero touching this object: 150 on first contact, and 30 on every physics step the
 * contact lasts.
 */
using UnityEngine;

using Hero;

namespace Lair
{
	public class DamagerProp : MonoBehaviour
	{
		void OnCollisionEnter(Collision collision)
		{
			DealDamage(collision.gameObject, 150.0f);
		}
		void OnCollisionStay(Collision collision)
		{
			DealDamage(collision.gameObject, 30.0f);
		}
		void DealDamage(GameObject target, float damage)
		{
			HeroBase hero = HeroBase.GetHero(target.transform);
			if(hero && hero.Dead == false)
			{
				// Damage is dealt as 20-point hits, rounded up, so 150 becomes 8 hits (160) and 30
				// becomes 2 hits (40).
				for(float damagecount = 0.0f; damagecount < damage; damagecount += 20.0f)
				{
					hero.OnDamaged(20.0f, transform.position);
				}
			}
		}
	}
}
