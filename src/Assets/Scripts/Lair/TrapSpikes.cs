/*
 * Pushes a child spike block up quickly when triggered, then lets it sink back slowly.
 */
using UnityEngine;

namespace Lair {
public class TrapSpikes : CTrapBase {
	public TrapSpikes()
	: base() {
	}

	private bool _rising;
	private Transform _blockSpikes;

	void Start()
	{
		_blockSpikes = transform.FindChild("blockSpikes");
		_rising = false;
	}

	void Update()
	{
		if(_rising) {
			// Rises along local z at 8 units per second up to 0, about 0.09 s from -0.7, then
			// retracts at 0.25 units per second, taking about 2.8 s.
			if(_blockSpikes.localPosition.z < 0.0f) {
				Vector3 vec = _blockSpikes.localPosition + new Vector3(0.0f, 0.0f, 1.0f) * 8.0f * Time.deltaTime;
				vec.z = Mathf.Min(0.0f, vec.z);
				_blockSpikes.localPosition = vec;
			} else {
				_rising = false;
			}
		} else {
			if(_blockSpikes.localPosition.z > -0.7f) {
				Vector3 vec = _blockSpikes.localPosition - new Vector3(0.0f, 0.0f, 1.0f) * 0.25f * Time.deltaTime;
				vec.z = Mathf.Max(-0.7f, vec.z);
				_blockSpikes.localPosition = vec;
			}
		}
	}

	public override void Trigger() {
		_rising = true;
	}
}
}
