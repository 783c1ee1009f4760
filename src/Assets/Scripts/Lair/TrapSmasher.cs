/*
 * Drives a crushing trap that drops fast when triggered and then slowly rises back, hurting any
 * hero it touches.
 */
using UnityEngine;

namespace Lair {
public class TrapSmasher : CTrapBase {
	public TrapSmasher()
	: base() {
	}

	private bool _falling;

	void Start()
	{
		_falling = false;
	}

	void Update()
	{
		if(_falling) {
			if(transform.position.y > 0.0f) {
				// Falls at 20 units per second, clamped at -1, and stops falling once y is at or
				// below 0; otherwise it climbs at 3 units per second up to 4.3.
				Vector3 vec = transform.position + Vector3.down * 20.0f * Time.deltaTime;
				vec.y = Mathf.Max(-1.0f, vec.y);
				transform.position = vec;
			} else {
				_falling = false;
			}
		} else {
			if(transform.position.y < 4.3f) {
				Vector3 vec = transform.position + Vector3.up * 3.0f * Time.deltaTime;
				vec.y = Mathf.Min(4.3f, vec.y);
				transform.position = vec;
			}
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		Debug.Log("COLLISION1");
		DealDamage(collision.gameObject, 150.0f);
	}

	void OnCollisionStay(Collision collision)
	{
		Debug.Log("COLLISION2");
		DealDamage(collision.gameObject, 30.0f);
	}

	void DealDamage(GameObject target, float damage)
	{
		Hero.HeroBase hero = Hero.HeroBase.GetHero(target.transform);
		if(hero == null || hero.Dead) return;
		// Damage is dealt as 20-point hits rounded up: the initial 150 gives eight hits (160), and
		// the 30 applied while contact lasts gives two hits (40).
		for(float x = 0.0f; x < damage; x += 20.0f) {
			hero.OnDamaged(20.0f, transform.position);
		}
	}

	public override void Trigger() {
		_falling = true;
	}
}
}
