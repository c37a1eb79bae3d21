/*
 * Holds only a lazily created singleton instance, with no other members.
 */
using UnityEngine;


namespace MeldeRia
{
	public class SenSplashUI
	{
		private SenSplashUI() {}
		private static SenSplashUI instance;
		public static SenSplashUI GetInstance()
		{
			if (instance == null) {
				instance = new SenSplashUI();
			}
			return instance;
		}
	}
}
