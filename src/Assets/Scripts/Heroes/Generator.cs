/*
 * Fills a hero's info with random values: one of eight names, gender 0 or 1, each attribute
 * between 0 and 1, and a phone preference of mePHONE or DROID.
 */
using UnityEngine;

namespace Hero
{
	public enum phone_t
	{
		mePHONE = 0,
		DROID = 1
	}

	public static class Generator
	{
		static string[] _names = new string[] { "Arthur", "Lancelot", "Gawain", "Percival", "Galahad", "Tristan", "Bedivere", "Kay" };

		public static void HeroInfo(ref HeroBase.heroinfo_t info)
		{
			// The int Range excludes its upper bound, so the index runs from 0 to 7.
			info.name = _names[Random.Range(0, _names.Length)];
			info.gender = Random.Range(0, 2);
			info.attribute_popularity = Random.Range(0.0f, 1.0f);
			info.attribute_greed = Random.Range(0.0f, 1.0f);
			info.attribute_confidence = Random.Range(0.0f, 1.0f);
			info.attribute_guts = Random.Range(0.0f, 1.0f);
			info.attribute_skill = Random.Range(0.0f, 1.0f);
			info.attribute_tastiness = Random.Range(0.0f, 1.0f);
			info.pref_phone = (phone_t)Random.Range(0, 2);
		}
	}
}
